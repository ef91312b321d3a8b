using System.IO;
using LitJson;

namespace Braveland.GameData
{
	/// <summary>
	/// Keeps each record as a JSON text file named after its key, in the folder it is given.
	/// </summary>
	public class DefaultStorage : SaveStorage
	{
		private readonly string _directory;

		public DefaultStorage(string directory)
		{
			_directory = directory;
		}

		public override void Initialize()
		{
			Directory.CreateDirectory(_directory);
		}

		/// <summary>
		/// A missing record reads as null.
		/// </summary>
		public override JValue Read(string name)
		{
			string path = GetPath(name);
			if (!File.Exists(path))
			{
				return null;
			}

			return JValue.Parse(File.ReadAllText(path));
		}

		/// <summary>
		/// Null deletes the record.
		/// </summary>
		public override void Write(string name, JValue data)
		{
			string path = GetPath(name);
			if (data == null)
			{
				File.Delete(path);
				return;
			}

			File.WriteAllText(path, JValue.ToJson(data));
		}

		private string GetPath(string name)
		{
			return Path.Combine(_directory, name + ".json");
		}
	}
}

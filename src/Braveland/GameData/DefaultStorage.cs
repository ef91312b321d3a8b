using System;
using System.IO;
using LitJson;
using UnityEngine;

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
		/// A missing or unreadable record reads as null.
		/// </summary>
		public override JValue Read(string name)
		{
			string path = GetPath(name);
			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				return JValue.Parse(File.ReadAllText(path));
			}
			catch (Exception e)
			{
				Debug.LogWarning("Unreadable save record " + name + ": " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Null deletes the record. The text goes to a temporary file first, so an interrupted write
		/// leaves the previous record whole.
		/// </summary>
		public override void Write(string name, JValue data)
		{
			string path = GetPath(name);
			if (data == null)
			{
				File.Delete(path);
				return;
			}

			string temp = path + ".tmp";
			File.WriteAllText(temp, JValue.ToJson(data));
			File.Move(temp, path, true);
		}

		private string GetPath(string name)
		{
			return Path.Combine(_directory, name + ".json");
		}
	}
}

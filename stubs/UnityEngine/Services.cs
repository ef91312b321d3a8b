// Stand-in for the engine's services: Debug, Time, Screen, Application, PlayerPrefs, Resources, Gizmos, attributes and enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Writes each message as a line to standard output.</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("Error: " + message);
		}
	}

	public static class Time
	{
		/// <summary>A fixed step of 1/30 s.</summary>
		public static float deltaTime { get { return 1f / 30f; } }

		public static float time { get { return (float)Host._time; } }
	}

	/// <summary>Pixel size, set by the host.</summary>
	public static class Screen
	{
		public static int width { get; internal set; } = 1024;

		public static int height { get; internal set; } = 768;
	}

	public static class Application
	{
		internal static string _dataPath;

		/// <summary>Completes after the calling frame.</summary>
		public static void LoadLevel(string name)
		{
			LoadLevel(Host._scenes.FindIndex(s => s.Key == name), name);
		}

		public static void LoadLevel(int index)
		{
			LoadLevel(index, index.ToString());
		}

		private static void LoadLevel(int index, string name)
		{
			if (index < 0 || index >= Host._scenes.Count)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Host._pending = index;
		}

		public static int loadedLevel { get { return Host._loaded; } }

		public static string loadedLevelName { get { return Host._loaded < Host._scenes.Count ? Host._scenes[Host._loaded].Key : ""; } }

		/// <summary>Asks the host to end its run.</summary>
		public static void Quit()
		{
			Host.quitRequested = true;
		}

		/// <summary>The data folder the host set (Host.dataPath); created on use.</summary>
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(_dataPath);
				return _dataPath;
			}
		}
	}

	/// <summary>Int values kept in "playerprefs.txt" in the data folder; read at first use, written on every change.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> _values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		private static Dictionary<string, int> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, int>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int i = line.LastIndexOf('=');
							if (i > 0)
							{
								_values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1));
							}
						}
					}
				}
				return _values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			// Unity keeps SetInt and DeleteKey changes in memory until Save is called or the
			// application quits.
			Save();
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Resources
	{
		/// <summary>The prefab the host registered under that path, or null.</summary>
		public static Object Load(string path)
		{
			GameObject prefab;
			if (!Host._prefabs.TryGetValue(path, out prefab))
			{
				Func<GameObject> build;
				if (!Host._prefabBuilders.TryGetValue(path, out build))
				{
					return null;
				}
				prefab = Host._prefabs[path] = Host.Prefab(build);
			}
			return prefab;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Unloads nothing, unlike Unity.
			return new AsyncOperation();
		}
	}

	/// <summary>Editor drawing; does nothing.</summary>
	public static class Gizmos
	{
		/// <summary>
		/// Reads as an all-zero matrix until set, where Unity starts Gizmos.matrix at identity.
		/// </summary>
		public static Matrix4x4 matrix { get; set; }

		public static Color color { get; set; }

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	/// <summary>Marks a non-public field that Instantiate copies.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum Space
	{
		/// <summary>
		/// Self is 0 here but 1 in Unity, where 0 is World, so a default Space means Self in this
		/// stub.
		/// </summary>
		Self
	}

	public enum TextAnchor
	{
		/// <summary>
		/// MiddleCenter is 0 here but 4 in Unity, where 0 is UpperLeft, so a default TextAnchor, as
		/// on a new TextMesh, is MiddleCenter in this stub.
		/// </summary>
		MiddleCenter
	}

	public enum TextureFormat
	{
		RGB24 = 3
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
}

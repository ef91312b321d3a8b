// Stand-in for the toolkit's helpers: hex directions and frame waits, integer vectors, easings, lerps,
// text wrapping and trimming, string and vector extensions, files, and the platform's save folder and
// sharing.
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>Eases from start to end as t goes from 0 to 1.</summary>
public static class Easings
{
	public static float easeInQuad(float start, float end, float t)
	{
		return start + (end - start) * t * t;
	}

	public static float easeOutCirc(float start, float end, float t)
	{
		t -= 1f;
		return start + (end - start) * (float)Math.Sqrt(1f - t * t);
	}

	public static float easeInOutSine(float start, float end, float t)
	{
		return start + (end - start) * 0.5f * (1f - (float)Math.Cos(Math.PI * t));
	}
}

namespace PPTech
{
	public static class Utilities
	{
		/// <summary>The six hex neighbours in the grid's diagonal index space, in the order of its border numbering.</summary>
		public static readonly IntVector2[] Directions =
		{
			new IntVector2(1, 0),
			new IntVector2(1, 1),
			new IntVector2(0, 1),
			new IntVector2(-1, 0),
			new IntVector2(-1, -1),
			new IntVector2(0, -1)
		};

		/// <summary>Waits for the frame rate to settle: true for the first two frames, then false.</summary>
		public static bool WaitFps(ref int counter)
		{
			return ++counter <= 2;
		}
	}

	[Serializable]
	public struct IntVector2
	{
		public static readonly IntVector2 zero = new IntVector2(0, 0);

		public int x;

		public int y;

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static IntVector2 operator +(IntVector2 a, IntVector2 b)
		{
			return new IntVector2(a.x + b.x, a.y + b.y);
		}

		public static bool operator ==(IntVector2 a, IntVector2 b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(IntVector2 a, IntVector2 b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is IntVector2 && this == (IntVector2)obj;
		}

		public override int GetHashCode()
		{
			return x * 65599 + y;
		}
	}

	public static class PPUtilities
	{
		public static int LerpInt(int from, int to, float t)
		{
			return from + (int)Math.Round((to - from) * t);
		}

		/// <summary>t is clamped to 0..1; rounds to nearest, so LerpIntStrict(0, max, v / max) gives v back.</summary>
		public static int LerpIntStrict(int from, int to, float t)
		{
			return LerpInt(from, to, Math.Max(0f, Math.Min(1f, t)));
		}
	}

	public static class PPText
	{
		/// <summary>Word-wraps to lines of at most width characters (a longer word keeps its own line).</summary>
		public static string Wrap(string text, int width)
		{
			if (text == null)
			{
				return null;
			}
			StringBuilder result = new StringBuilder();
			foreach (string line in text.Split('\n'))
			{
				if (result.Length > 0)
				{
					result.Append('\n');
				}
				int length = 0;
				foreach (string word in line.Split(' '))
				{
					if (length > 0 && length + 1 + word.Length > width)
					{
						result.Append('\n');
						length = 0;
					}
					else if (length > 0)
					{
						result.Append(' ');
						length++;
					}
					result.Append(word);
					length += word.Length;
				}
			}
			return result.ToString();
		}

		public static bool IsNullOrWhiteSpace(string s)
		{
			return string.IsNullOrWhiteSpace(s);
		}

		/// <summary>Narrows [start, start + length) to drop leading and trailing whitespace.</summary>
		public static void TrimIndex(string s, ref int start, ref int length)
		{
			while (length > 0 && char.IsWhiteSpace(s[start]))
			{
				start++;
				length--;
			}
			while (length > 0 && char.IsWhiteSpace(s[start + length - 1]))
			{
				length--;
			}
		}
	}

	public static class PPExtensions
	{
		/// <summary>s, or fallback when s is null, empty or whitespace.</summary>
		public static string IfWhiteSpace(this string s, string fallback)
		{
			return string.IsNullOrWhiteSpace(s) ? fallback : s;
		}

		/// <summary>The planar (x, y) length; direction gets the normalised (x, y), zero for a zero vector.</summary>
		public static float NormalizeV2(this Vector3 v, out Vector3 direction)
		{
			float length = (float)Math.Sqrt(v.x * v.x + v.y * v.y);
			direction = length > 0f ? new Vector3(v.x / length, v.y / length, 0f) : Vector3.zero;
			return length;
		}
	}

	public static class PPFile
	{
		public static void WriteAllBytes(string path, byte[] bytes)
		{
			File.WriteAllBytes(path, bytes);
		}
	}

	public static class PlatformUtilities
	{
		/// <summary>The "saves" folder in the data folder, created on use.</summary>
		public static string saveDataDirectory
		{
			get { return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "saves")).FullName; }
		}

		/// <summary>There is no share sheet: logs the file and the text.</summary>
		public static void Share(string filePath, string message)
		{
			Debug.Log("Share " + filePath + ": " + message);
		}
	}
}

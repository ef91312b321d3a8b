// Stand-in for the engine's value types (vectors, matrix, rect, colour, bounds), Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0)
		{
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		/// <summary>The point with the translation (w = 1); no projection.</summary>
		public Vector3 MultiplyPoint(Vector3 v)
		{
			// Unity's MultiplyPoint also divides by w; this gives what Unity's MultiplyPoint3x4
			// gives.
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z + m03,
				m10 * v.x + m11 * v.y + m12 * v.z + m13,
				m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}
	}

	/// <summary>Rotation is always identity, so a quaternion keeps no parts.</summary>
	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }

		public float xMax { get { return x + width; } }

		public float yMin { get { return y; } }

		public float yMax { get { return y + height; } }
	}

	/// <summary>Nothing reads a colour's channels (gizmos draw nothing), so a colour keeps none.</summary>
	public struct Color
	{
		public static Color red { get { return new Color(); } }

		public static Color blue { get { return new Color(); } }

		public static Color black { get { return new Color(); } }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 max { get { return center + 0.5f * size; } }
	}

	public static class Mathf
	{
		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}

		public static float Clamp01(float value)
		{
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static int Abs(int value)
		{
			return Math.Abs(value);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float PingPong(float t, float length)
		{
			float r = t - (float)Math.Floor(t / (2 * length)) * 2 * length;
			return length - Math.Abs(r - length);
		}

		public static bool Approximately(float a, float b)
		{
			// The relative tolerance matches Unity's, but the floor here is 1e-30, where Unity
			// uses Mathf.Epsilon * 8, so two tiny values (for example 1e-35 and 2e-35) count as
			// equal here but not in Unity.
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1e-30f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		/// <summary>Ties go to the even number.</summary>
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static float Round(float f)
		{
			return (float)Math.Round(f);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}
	}

	public static class Random
	{
		internal static System.Random _rng = new System.Random();

		/// <summary>Uniform over [min, max); Range(n, n) is n.</summary>
		public static int Range(int min, int max)
		{
			return min >= max ? min : _rng.Next(min, max);
		}
	}
}

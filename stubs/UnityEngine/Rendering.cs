// Stand-in for the engine's rendering types: Camera (orthographic maths only), Renderer, TextMesh, Texture2D (blank PNG).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5;

		/// <summary>
		/// Read-only and fixed at all layers (-1), where Unity's cullingMask can be set.
		/// </summary>
		public int cullingMask { get; } = -1;

		/// <summary>
		/// Read-only and always 0, where Unity's depth can be set.
		/// </summary>
		public float depth { get; }

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>The enabled cameras of live active objects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
				{
					if (c._enabled)
					{
						found.Add(c);
					}
				}
				return found.ToArray();
			}
		}

		public static Camera main
		{
			get
			{
				// Any enabled camera qualifies; Unity's Camera.main takes only an enabled camera
				// tagged "MainCamera".
				Camera[] all = allCameras;
				return all.Length > 0 ? all[0] : null;
			}
		}

		/// <summary>Pixel coordinates, (0, 0) at the bottom left.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float size = 2 * orthographicSize;
			return new Vector3((position.x - c.x) / (size * aspect) * Screen.width + Screen.width / 2f,
				(position.y - c.y) / size * Screen.height + Screen.height / 2f, position.z - c.z);
		}

		public void Render()
		{
		}
	}

	public class Renderer : Component
	{
		public virtual Bounds bounds { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";

		public TextAnchor anchor { get; set; }

		public float characterSize { get; set; } = 1;
	}

	public class Texture2D : Object
	{
		private readonly int _width;
		private readonly int _height;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			_width = width;
			_height = height;
		}

		/// <summary>Nothing is rendered, so nothing is read.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		/// <summary>A black image of the texture's size.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream(), pixels = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, _width);
			BigEndian(header, 4, _height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + 3 * _width];
				for (int y = 0; y < _height; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			BigEndian(b, 0, data.Length);
			for (int i = 0; i < 4; i++)
			{
				b[4 + i] = (byte)type[i];
			}
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
				{
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
				}
			}
			BigEndian(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}

		private static void BigEndian(byte[] b, int at, int value)
		{
			for (int i = 0; i < 4; i++)
			{
				b[at + i] = (byte)(value >> (24 - 8 * i));
			}
		}
	}
}

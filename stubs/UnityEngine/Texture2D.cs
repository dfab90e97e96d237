// Stand-in for Unity's Texture2D: holds its size, pixels set on it and the image bytes it was loaded from; nothing is decoded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		byte[] image = new byte[0];
		readonly Dictionary<int, Color> pixels = new Dictionary<int, Color>();

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public void SetPixel(int x, int y, Color color)
		{
			pixels[y * width + x] = color;
		}

		public void Apply()
		{
		}

		/// <summary>Keeps the bytes; a PNG's size is read from its header.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			image = data;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return image;
		}
	}
}

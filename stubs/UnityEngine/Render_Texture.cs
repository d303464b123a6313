// Stand-in for Unity's engine: Texture, Texture2D (pixels kept in memory; PNG read and written for real,
// 8-bit RGB/RGBA non-interlaced, through ZLibStream) and TextureFormat.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the pixels in a Color array that GetPixels, SetPixels, EncodeToPNG and LoadImage use
	/// directly, so Apply has nothing to do. PNG output always writes 8-bit RGBA rows with no
	/// filter. PNG input undoes each row's filter and flips the rows, so the top row of the file
	/// becomes the last stored row.
	/// </summary>
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		protected int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	// Pixels are stored row by row from the bottom row up, as Unity's GetPixels returns them.
	public sealed class Texture2D : Texture
	{
		private Color[] pixels;
		private TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The mipmap argument is ignored here; Unity would give the texture mipmap levels.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Allocate(width, height);
		}

		private void Allocate(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(new Color(0f, 0f, 0f, 0f));
		}

		// An RGB24 texture has no alpha channel: it reads back as opaque.
		private Color Stored(Color c)
		{
			if (format == TextureFormat.RGB24) c.a = 1f;
			return c;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < colors.Length; i++) pixels[i] = Stored(colors[i]);
		}

		// Changes the size; the contents are cleared (Unity leaves them undefined).
		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		// Uploads to the graphics card in Unity; here the pixels are already where they are read.
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[h * (1 + w * 4)];
			int p = 0;
			for (int row = h - 1; row >= 0; row--)
			{
				raw[p++] = 0;
				for (int x = 0; x < w; x++)
				{
					Color c = pixels[row * w + x];
					raw[p++] = ToByte(c.r);
					raw[p++] = ToByte(c.g);
					raw[p++] = ToByte(c.b);
					raw[p++] = ToByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			PutInt(ihdr, 0, w);
			PutInt(ihdr, 4, h);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Replaces size and contents with the PNG in data; false (texture unchanged) if it cannot be read.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
			int pw = 0, ph = 0, colorType = -1;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int len = GetInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (len < 0 || body + len > data.Length) return false;
				if (type == "IHDR")
				{
					pw = GetInt(data, body);
					ph = GetInt(data, body + 4);
					colorType = data[body + 9];
					// Only 8-bit RGB or RGBA PNGs that are not interlaced are read here, unlike
					// Unity's LoadImage, which also reads JPG files.
					if (data[body + 8] != 8 || (colorType != 2 && colorType != 6) || data[body + 12] != 0) return false;
				}
				else if (type == "IDAT") idat.Write(data, body, len);
				else if (type == "IEND") break;
				pos = body + len + 4;
			}
			if (pw <= 0 || ph <= 0) return false;

			int bpp = colorType == 6 ? 4 : 3;
			int stride = pw * bpp;
			byte[] raw = new byte[ph * (stride + 1)];
			idat.Position = 0;
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
			{
				int got = 0, n;
				while (got < raw.Length && (n = zs.Read(raw, got, raw.Length - got)) > 0) got += n;
				if (got < raw.Length) return false;
			}

			byte[] prev = new byte[stride];
			byte[] cur = new byte[stride];
			format = colorType == 6 ? TextureFormat.RGBA32 : TextureFormat.RGB24;
			Allocate(pw, ph);
			for (int row = 0; row < ph; row++)
			{
				int off = row * (stride + 1);
				byte filter = raw[off];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					int pred;
					switch (filter)
					{
						case 0: pred = 0; break;
						case 1: pred = a; break;
						case 2: pred = b; break;
						case 3: pred = (a + b) / 2; break;
						case 4: pred = Paeth(a, b, c); break;
						default: return false;
					}
					cur[i] = (byte)(raw[off + 1 + i] + pred);
				}
				int y = ph - 1 - row;
				for (int x = 0; x < pw; x++)
				{
					int i = x * bpp;
					pixels[y * pw + x] = new Color(cur[i] / 255f, cur[i + 1] / 255f, cur[i + 2] / 255f, bpp == 4 ? cur[i + 3] / 255f : 1f);
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return true;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc) return a;
			return pb <= pc ? b : c;
		}

		private static byte ToByte(float v)
		{
			return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
		}

		private static void PutInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		private static int GetInt(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}

		private static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			PutInt(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte v in body) crc = Crc(crc, v);
			byte[] tail = new byte[4];
			PutInt(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}

		private static uint Crc(uint crc, byte v)
		{
			crc ^= v;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			return crc;
		}
	}
}

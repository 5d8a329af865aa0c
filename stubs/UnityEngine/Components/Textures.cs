// Stand-in for the Unity engine's textures (UnityEngine): Texture, Texture2D (a real pixel buffer,
// PNG written and read back with System.IO.Compression), Cubemap and RenderTexture (sizes and settings
// only: nothing renders into it), and their format/filter/wrap enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		private Color[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// mipChain is ignored: only the top level is stored, whereas Unity allocates a full mip
		/// chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			m_pixels = new Color[width * height];
		}

		public TextureFormat format { get; private set; }

		/// Replaces every pixel (bottom row first, as Unity stores them).
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_pixels.Length)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			Array.Copy(colors, m_pixels, colors.Length);
		}

		/// Uploads the pixels to the GPU; there is none here, so the pixels already stand as set.
		public void Apply()
		{
		}

		/// Copies the given region of the active render texture, which holds nothing drawn: the
		/// region becomes clear black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			for (int y = destY; y < destY + h && y < height; y++)
			{
				for (int x = destX; x < destX + w && x < width; x++)
				{
					m_pixels[y * width + x] = new Color(0f, 0f, 0f, 0f);
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			byte[] rgba = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
			{
				int row = height - 1 - y;
				for (int x = 0; x < width; x++)
				{
					Color c = m_pixels[y * width + x];
					int i = (row * width + x) * 4;
					rgba[i] = ToByte(c.r);
					rgba[i + 1] = ToByte(c.g);
					rgba[i + 2] = ToByte(c.b);
					rgba[i + 3] = ToByte(c.a);
				}
			}
			// The PNG always has an alpha channel here, even for an RGB24 texture, which Unity
			// writes without one.
			return PngCodec.Encode(width, height, rgba);
		}

		/// Reads a PNG (8 bits per channel, not interlaced) into this texture, resizing it; other data
		/// leaves the texture as it was and returns false.
		public bool LoadImage(byte[] data)
		{
			int w;
			int h;
			byte[] rgba;
			if (data == null || !PngCodec.TryDecode(data, out w, out h, out rgba))
			{
				return false;
			}
			width = w;
			height = h;
			// Unity loads PNG data as ARGB32; this stub gives RGBA32 and reads no JPG, which
			// Unity's LoadImage also accepts.
			format = TextureFormat.RGBA32;
			m_pixels = new Color[w * h];
			for (int row = 0; row < h; row++)
			{
				int y = h - 1 - row;
				for (int x = 0; x < w; x++)
				{
					int i = (row * w + x) * 4;
					m_pixels[y * w + x] = new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
				}
			}
			return true;
		}

		private static byte ToByte(float value)
		{
			return (byte)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
		}
	}

	public sealed class Cubemap : Texture
	{
	}

	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> s_temporaryPool = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool useMipMap { get; set; }

		public bool Create()
		{
			// Always true, though nothing is allocated; in Unity it creates the GPU resource and
			// can fail.
			return true;
		}

		public void Release()
		{
		}

		public void DiscardContents()
		{
		}

		/// A pooled texture of that description when one was released, else a new one.
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			// Matches only size, depth and format, and keeps released textures for good; Unity's
			// pool matches more settings and frees textures left unused for a few frames.
			for (int i = 0; i < s_temporaryPool.Count; i++)
			{
				RenderTexture rt = s_temporaryPool[i];
				if (rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format)
				{
					s_temporaryPool.RemoveAt(i);
					return rt;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !s_temporaryPool.Contains(temp))
			{
				s_temporaryPool.Add(temp);
			}
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		ASTC_RGBA_6x6 = 56
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		ARGB4444 = 5,
		Default = 7
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	/// PNG in and out for Texture2D: writes 8-bit RGBA with no filtering; reads 8-bit grey, grey+alpha,
	/// RGB, RGBA and palette images, not interlaced.
	internal static class PngCodec
	{
		private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public static byte[] Encode(int width, int height, byte[] rgba)
		{
			MemoryStream raw = new MemoryStream();
			for (int y = 0; y < height; y++)
			{
				raw.WriteByte(0);
				raw.Write(rgba, y * width * 4, width * 4);
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}
			MemoryStream png = new MemoryStream();
			png.Write(s_signature, 0, s_signature.Length);
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public static bool TryDecode(byte[] data, out int width, out int height, out byte[] rgba)
		{
			width = 0;
			height = 0;
			rgba = null;
			if (data.Length < 8)
			{
				return false;
			}
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != s_signature[i])
				{
					return false;
				}
			}
			int colorType = -1;
			byte[] palette = null;
			byte[] paletteAlpha = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int start = pos + 8;
				if (length < 0 || start + length > data.Length)
				{
					return false;
				}
				if (type == "IHDR")
				{
					width = ReadInt(data, start);
					height = ReadInt(data, start + 4);
					int bitDepth = data[start + 8];
					colorType = data[start + 9];
					int interlace = data[start + 12];
					if (bitDepth != 8 || interlace != 0 || width <= 0 || height <= 0)
					{
						return false;
					}
				}
				else if (type == "PLTE")
				{
					palette = new byte[length];
					Array.Copy(data, start, palette, 0, length);
				}
				else if (type == "tRNS")
				{
					paletteAlpha = new byte[length];
					Array.Copy(data, start, paletteAlpha, 0, length);
				}
				else if (type == "IDAT")
				{
					idat.Write(data, start, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = start + length + 4;
			}
			int channels;
			switch (colorType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 3: channels = 1; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default: return false;
			}
			if (colorType == 3 && palette == null)
			{
				return false;
			}
			int stride = width * channels;
			byte[] raw = new byte[(stride + 1) * height];
			try
			{
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				{
					int read = 0;
					int n;
					while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0)
					{
						read += n;
					}
					if (read < raw.Length)
					{
						return false;
					}
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}
			byte[] pixels = new byte[stride * height];
			for (int y = 0; y < height; y++)
			{
				int filter = raw[y * (stride + 1)];
				int src = y * (stride + 1) + 1;
				int dst = y * stride;
				for (int x = 0; x < stride; x++)
				{
					int a = x >= channels ? pixels[dst + x - channels] : 0;
					int b = y > 0 ? pixels[dst - stride + x] : 0;
					int c = x >= channels && y > 0 ? pixels[dst - stride + x - channels] : 0;
					int value = raw[src + x];
					switch (filter)
					{
						case 0: break;
						case 1: value += a; break;
						case 2: value += b; break;
						case 3: value += (a + b) / 2; break;
						case 4: value += Paeth(a, b, c); break;
						default: return false;
					}
					pixels[dst + x] = (byte)value;
				}
			}
			rgba = new byte[width * height * 4];
			for (int i = 0; i < width * height; i++)
			{
				byte r, g, bl, al;
				switch (colorType)
				{
					case 0:
						r = g = bl = pixels[i];
						al = 255;
						break;
					case 2:
						r = pixels[i * 3];
						g = pixels[i * 3 + 1];
						bl = pixels[i * 3 + 2];
						al = 255;
						break;
					case 3:
						int index = pixels[i];
						if (index * 3 + 2 >= palette.Length)
						{
							return false;
						}
						r = palette[index * 3];
						g = palette[index * 3 + 1];
						bl = palette[index * 3 + 2];
						al = paletteAlpha != null && index < paletteAlpha.Length ? paletteAlpha[index] : (byte)255;
						break;
					case 4:
						r = g = bl = pixels[i * 2];
						al = pixels[i * 2 + 1];
						break;
					default:
						r = pixels[i * 4];
						g = pixels[i * 4 + 1];
						bl = pixels[i * 4 + 2];
						al = pixels[i * 4 + 3];
						break;
				}
				rgba[i * 4] = r;
				rgba[i * 4 + 1] = g;
				rgba[i * 4 + 2] = bl;
				rgba[i * 4 + 3] = al;
			}
			return true;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
			{
				return a;
			}
			return pb <= pc ? b : c;
		}

		private static void WriteChunk(Stream stream, string type, byte[] body)
		{
			byte[] head = new byte[8];
			WriteInt(head, 0, body.Length);
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			Array.Copy(typeBytes, 0, head, 4, 4);
			stream.Write(head, 0, 8);
			stream.Write(body, 0, body.Length);
			uint crc = Crc32.Update(0xFFFFFFFFu, typeBytes, 0, 4);
			crc = Crc32.Update(crc, body, 0, body.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			stream.Write(tail, 0, 4);
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static int ReadInt(byte[] buffer, int offset)
		{
			return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
		}
	}

	/// CRC-32 (the zlib/PNG polynomial), used by the PNG writer and Animator.StringToHash.
	internal static class Crc32
	{
		private static readonly uint[] s_table = BuildTable();

		private static uint[] BuildTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		public static uint Update(uint crc, byte[] data, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				crc = s_table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		public static uint Of(string text)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
			return Update(0xFFFFFFFFu, bytes, 0, bytes.Length) ^ 0xFFFFFFFFu;
		}
	}
}

// Stand-in for UnityEngine's Texture, Texture2D, TextureFormat, RenderTexture and Sprite: sizes only, no pixels.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>Pixel formats (ignored).</summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    /// <summary>A texture asset with a size.</summary>
    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    /// <summary>A render target with a size; RenderTexture.active is the one ReadPixels reads.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>The texture ReadPixels would read from.</summary>
        public static RenderTexture active { get; set; }
    }

    /// <summary>A texture whose pixels are all black; EncodeToPNG gives a valid PNG of its size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Does nothing (there are no pixels to read).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>Does nothing.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>
        /// Takes the size from PNG bytes (the IHDR chunk) and returns true; returns false, keeping
        /// the size, when the bytes are not a PNG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
            {
                return false;
            }
            m_Width = ReadInt(data, 16);
            m_Height = ReadInt(data, 20);
            return true;
        }

        /// <summary>A black PNG of this texture's size (at least 1 x 1), 8-bit RGB.</summary>
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(1, m_Width);
            int h = Math.Max(1, m_Height);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });

            var header = new byte[13];
            WriteInt(header, 0, w);
            WriteInt(header, 4, h);
            header[8] = 8;   // bit depth
            header[9] = 2;   // colour type: RGB
            WriteChunk(png, "IHDR", header);

            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                // Each row is a filter byte (0, none) then w black RGB pixels.
                var row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var len = new byte[4];
            WriteInt(len, 0, data.Length);
            png.Write(len);
            var typeBytes = new byte[] { (byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3] };
            png.Write(typeBytes);
            png.Write(data);
            uint crc = Crc32(0xFFFFFFFFu, typeBytes);
            crc = Crc32(crc, data) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            WriteInt(crcBytes, 0, unchecked((int)crc));
            png.Write(crcBytes);
        }

        private static uint Crc32(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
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

    /// <summary>A sprite asset; only its name matters here.</summary>
    public class Sprite : Object
    {
    }
}

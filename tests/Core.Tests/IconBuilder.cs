/*
 * Builds the byte images that the icon tests feed to the converter. Dib32 writes a 32-bpp icon
 * bitmap, and Png writes an RGBA PNG with its chunks and CRC-32 checksums. Ico wraps any mix of
 * these into an ICO file, with a header and one directory entry for each image. The builders hold
 * no state, and each call returns a new array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Core.Tests
{
    /// <summary>
    /// Writes small ICO files and PNG images for the tests.
    /// </summary>
    internal static class IconBuilder
    {
        /// <summary>
        /// An icon bitmap of one colour (B, G, R) at 32 bpp with an all-opaque AND mask.
        /// </summary>
        public static byte[] Dib32(int size, byte b, byte g, byte r)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // This is the 40-byte bitmap header. The height is twice the size because an icon
            // bitmap counts the colour rows and the AND-mask rows together.
            w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)32);
            w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            for (var i = 0; i < size * size; i++) { w.Write(b); w.Write(g); w.Write(r); w.Write((byte)255); }
            // The AND-mask rows are padded to 32 bits. For size 16, (16 + 31) / 32 * 4 = 4 bytes
            // per row, so 64 zero bytes, which leaves every pixel opaque.
            w.Write(new byte[(size + 31) / 32 * 4 * size]);
            return stream.ToArray();
        }

        /// <summary>
        /// An RGBA PNG of one colour whose first columns are fully transparent.
        /// </summary>
        public static byte[] Png(int size, byte r, byte g, byte b, int transparentColumns = 0)
        {
            var raw = new MemoryStream();
            for (var y = 0; y < size; y++)
            {
                // Each scanline starts with filter type 0, so the pixel bytes follow unchanged.
                raw.WriteByte(0);
                for (var x = 0; x < size; x++)
                {
                    raw.Write(x < transparentColumns ? new byte[4] : new[] { r, g, b, (byte)255 });
                }
            }
            var compressed = new MemoryStream();
            // leaveOpen keeps the compressed stream usable after the zlib stream is disposed; the
            // dispose also flushes the compressed data into it.
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }

            var png = new MemoryStream();
            // This is the fixed eight-byte PNG file signature.
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new MemoryStream();
            WriteBigEndian(ihdr, size); WriteBigEndian(ihdr, size);
            // After width and height come the remaining IHDR fields in PNG order: bit depth,
            // colour type, compression, filter and interlace.
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static byte[] Ico(params byte[][] images)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write((short)0); w.Write((short)1); w.Write((short)images.Length);
            // Image data starts after the 6-byte header and a 16-byte entry for each image. With
            // two images, the first offset is 6 + 32 = 38.
            var offset = 6 + 16 * images.Length;
            foreach (var image in images)
            {
                // Directory sizes and depth left 0, as many icon writers do.
                w.Write(0); w.Write(0); w.Write(image.Length); w.Write(offset);
                offset += image.Length;
            }
            foreach (var image in images)
            {
                w.Write(image);
            }
            return stream.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typeBytes = Encoding.ASCII.GetBytes(type);
            // A chunk is its big-endian data length, then its type, then its data, then a CRC
            // computed over the type and data only.
            WriteBigEndian(png, data.Length);
            png.Write(typeBytes);
            png.Write(data);
            var crcInput = new List<byte>(typeBytes);
            crcInput.AddRange(data);
            WriteBigEndian(png, (int)Crc32(crcInput));
        }

        private static uint Crc32(IEnumerable<byte> data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var d in data)
            {
                crc ^= d;
                for (var k = 0; k < 8; k++)
                {
                    // This is the reflected CRC-32 step that PNG uses, applied one bit at a time.
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void WriteBigEndian(Stream s, int value)
        {
            // The most significant byte is written first, as PNG requires for its integers.
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}

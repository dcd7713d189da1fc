using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// Reads and writes the ICO container: a 6-byte header (0, type 1, image count), one 16-byte
    /// directory entry per image, then the images, each a PNG file or a bitmap (info header,
    /// palette, colour rows, AND mask rows; rows bottom-up).
    /// </summary>
    internal static class IcoFile
    {
        private const int HeaderSize = 6;
        private const int EntrySize = 16;

        public static bool IsIco(byte[] data)
        {
            return data != null && data.Length >= HeaderSize
                && data[0] == 0 && data[1] == 0 && data[2] == 1 && data[3] == 0;
        }

        /// <summary>
        /// Returns the images of an ICO file, in directory order.
        /// </summary>
        /// <exception cref="ArgumentException">The data is not a well-formed ICO file.</exception>
        public static List<byte[]> Read(byte[] ico)
        {
            if (ico == null)
            {
                throw new ArgumentNullException(nameof(ico));
            }
            if (!IsIco(ico))
            {
                throw new ArgumentException(Properties.Resources.InvalidIconData, nameof(ico));
            }

            int count = BitConverter.ToUInt16(ico, 4);
            if (HeaderSize + count * EntrySize > ico.Length)
            {
                throw new ArgumentException(Properties.Resources.InvalidIconData, nameof(ico));
            }

            var images = new List<byte[]>(count);
            for (var i = 0; i < count; i++)
            {
                var entry = HeaderSize + i * EntrySize;
                var size = BitConverter.ToUInt32(ico, entry + 8);
                var offset = BitConverter.ToUInt32(ico, entry + 12);
                if (size == 0 || (long)offset + size > ico.Length || offset < HeaderSize + count * EntrySize)
                {
                    throw new ArgumentException(Properties.Resources.InvalidIconData, nameof(ico));
                }
                var image = new byte[size];
                Buffer.BlockCopy(ico, (int)offset, image, 0, (int)size);
                images.Add(image);
            }
            return images;
        }

        /// <summary>
        /// Writes the images into one ICO file, the directory filled from each image's header.
        /// </summary>
        public static byte[] Write(IList<byte[]> images)
        {
            if (images.Count > ushort.MaxValue)
            {
                throw new ArgumentException(Properties.Resources.InvalidIconData, nameof(images));
            }

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((ushort)0);
                writer.Write((ushort)1);
                writer.Write((ushort)images.Count);

                var offset = HeaderSize + images.Count * EntrySize;
                foreach (var image in images)
                {
                    var format = GetFormat(image);
                    // Width and height 256 and up are written as 0.
                    writer.Write((byte)(format.ImageSize.Width >= 256 ? 0 : format.ImageSize.Width));
                    writer.Write((byte)(format.ImageSize.Height >= 256 ? 0 : format.ImageSize.Height));
                    writer.Write((byte)(format.Bpp < 8 ? 1 << format.Bpp : 0));
                    writer.Write((byte)0);
                    writer.Write((ushort)1);
                    writer.Write((ushort)format.Bpp);
                    writer.Write((uint)image.Length);
                    writer.Write((uint)offset);
                    offset += image.Length;
                }
                foreach (var image in images)
                {
                    writer.Write(image);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Size and colour depth of one image, read from the image itself (directory entries are
        /// often left 0).
        /// </summary>
        public static IconFormatInfo GetFormat(byte[] image)
        {
            if (PngDecoder.IsPng(image))
            {
                PngDecoder.ReadHeader(image, out var pngWidth, out var pngHeight, out var pngBpp);
                return new IconFormatInfo(new Size(pngWidth, pngHeight), pngBpp);
            }

            if (image.Length < 12)
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }
            var headerSize = BitConverter.ToInt32(image, 0);
            if (headerSize == 12)
            {
                return new IconFormatInfo(
                    new Size(BitConverter.ToUInt16(image, 4), BitConverter.ToUInt16(image, 6) / 2),
                    BitConverter.ToInt16(image, 10));
            }
            if (headerSize < 40 || image.Length < headerSize)
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }
            // The height counts the colour rows and the mask rows together.
            return new IconFormatInfo(
                new Size(BitConverter.ToInt32(image, 4), Math.Abs(BitConverter.ToInt32(image, 8)) / 2),
                BitConverter.ToInt16(image, 14));
        }

        /// <summary>
        /// Builds an icon bitmap image: 40-byte info header, palette, colour rows and AND mask
        /// rows, all given bottom-up and padded to 4 bytes.
        /// </summary>
        public static byte[] BuildDib(int width, int height, short bpp, byte[] palette, byte[] colorRows, byte[] maskRows)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(40);
                writer.Write(width);
                writer.Write(height * 2);
                writer.Write((ushort)1);
                writer.Write((ushort)bpp);
                writer.Write(0);
                writer.Write(colorRows.Length + maskRows.Length);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                writer.Write(0);
                if (palette != null)
                {
                    writer.Write(palette);
                }
                writer.Write(colorRows);
                writer.Write(maskRows);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Picks the image that best fits a size and colour depth: the exact size if there is
        /// one, else the smallest larger one, else the largest; among equal sizes, the deepest
        /// colour not above <paramref name="bpp" />, else the shallowest.
        /// </summary>
        public static byte[] SelectBest(IList<byte[]> images, Size size, int bpp)
        {
            byte[] best = null;
            IconFormatInfo bestFormat = null;
            foreach (var image in images)
            {
                var format = GetFormat(image);
                if (best == null || IsBetter(format, bestFormat, size, bpp))
                {
                    best = image;
                    bestFormat = format;
                }
            }
            if (best == null)
            {
                throw new ArgumentException(Properties.Resources.InvalidIconData, nameof(images));
            }
            return best;
        }

        private static bool IsBetter(IconFormatInfo candidate, IconFormatInfo current, Size size, int bpp)
        {
            var candidateRank = SizeRank(candidate.ImageSize, size);
            var currentRank = SizeRank(current.ImageSize, size);
            if (candidateRank != currentRank)
            {
                return candidateRank < currentRank;
            }

            var candidateFits = candidate.Bpp <= bpp;
            var currentFits = current.Bpp <= bpp;
            if (candidateFits != currentFits)
            {
                return candidateFits;
            }
            return candidateFits ? candidate.Bpp > current.Bpp : candidate.Bpp < current.Bpp;
        }

        /// <summary>
        /// Lower is better: 0 for the exact size, then larger images by excess, then smaller
        /// images by shortfall.
        /// </summary>
        private static long SizeRank(Size imageSize, Size size)
        {
            if (imageSize == size)
            {
                return 0;
            }
            long excess = (long)imageSize.Width * imageSize.Height - (long)size.Width * size.Height;
            return excess >= 0 && imageSize.Width >= size.Width && imageSize.Height >= size.Height
                ? 1 + excess
                : (1L << 40) - excess;
        }
    }
}

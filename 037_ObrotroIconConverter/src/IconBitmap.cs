/*
 * Holds one icon image as packed BGRA pixels in a row-major array and turns stored icon images
 * into that form. Decode sends PNG data to PngDecoder and otherwise parses a bitmap image itself:
 * a 12-byte or 40-plus-byte header, an optional palette, bottom-up colour rows and an optional AND
 * mask. Resize scales either by nearest sampling or by area averaging weighted by alpha.
 * NearestStandardColor maps a pixel to the 16-colour palette by squared RGB distance.
 */
using System;
using System.IO;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// An icon image as 8-bit BGRA pixels, top row first; each pixel is packed B, G, R, A from
    /// the lowest byte up.
    /// </summary>
    internal sealed class IconBitmap
    {
        /// <summary>
        /// The 16 colours of a 4 bpp icon (the standard Windows palette), as R, G, B.
        /// </summary>
        internal static readonly byte[,] StandardPalette16 =
        {
            { 0x00, 0x00, 0x00 }, { 0x80, 0x00, 0x00 }, { 0x00, 0x80, 0x00 }, { 0x80, 0x80, 0x00 },
            { 0x00, 0x00, 0x80 }, { 0x80, 0x00, 0x80 }, { 0x00, 0x80, 0x80 }, { 0xC0, 0xC0, 0xC0 },
            { 0x80, 0x80, 0x80 }, { 0xFF, 0x00, 0x00 }, { 0x00, 0xFF, 0x00 }, { 0xFF, 0xFF, 0x00 },
            { 0x00, 0x00, 0xFF }, { 0xFF, 0x00, 0xFF }, { 0x00, 0xFF, 0xFF }, { 0xFF, 0xFF, 0xFF }
        };

        /// <summary>
        /// Row-major storage: pixel (x, y) sits at index y * Width + x.
        /// </summary>
        private readonly uint[] _pixels;

        public IconBitmap(int width, int height)
        {
            Width = width;
            Height = height;
            _pixels = new uint[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Only the array bounds are checked, so an x at or past Width reads a pixel of the next
        /// row instead of failing.
        /// </summary>
        public uint GetPixel(int x, int y) => _pixels[y * Width + x];

        public void SetPixel(int x, int y, uint bgra) => _pixels[y * Width + x] = bgra;

        /// <summary>
        /// Alpha is the top byte because the packing puts B in the lowest byte.
        /// </summary>
        public static byte Alpha(uint bgra) => (byte)(bgra >> 24);

        /// <summary>
        /// Decodes one image of an icon: a PNG or a device-independent bitmap with its AND mask.
        /// </summary>
        public static IconBitmap Decode(byte[] image)
        {
            return PngDecoder.IsPng(image) ? PngDecoder.Decode(image) : DecodeDib(image);
        }

        private static IconBitmap DecodeDib(byte[] dib)
        {
            if (dib.Length < 12)
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }
            // The header size tells the 12-byte header, with 16-bit fields, from headers of 40
            // bytes or more, with 32-bit fields.
            var headerSize = BitConverter.ToInt32(dib, 0);
            int width, height, bpp, compression = 0, colorsUsed = 0, paletteEntrySize = 4;
            if (headerSize == 12)
            {
                width = BitConverter.ToUInt16(dib, 4);
                // The stored height counts colour and mask rows together, so a 32x32 image stores
                // 64.
                height = BitConverter.ToUInt16(dib, 6) / 2;
                bpp = BitConverter.ToUInt16(dib, 10);
                paletteEntrySize = 3;
            }
            else if (headerSize >= 40 && dib.Length >= headerSize)
            {
                width = BitConverter.ToInt32(dib, 4);
                // Math.Abs accepts a negative stored height, but the rows are still read bottom-up
                // below.
                height = Math.Abs(BitConverter.ToInt32(dib, 8)) / 2;
                bpp = BitConverter.ToUInt16(dib, 14);
                compression = BitConverter.ToInt32(dib, 16);
                colorsUsed = BitConverter.ToInt32(dib, 32);
            }
            else
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }

            // Only uncompressed bitmaps occur in icons.
            if (compression != 0 || width <= 0 || height <= 0
                || (bpp != 1 && bpp != 4 && bpp != 8 && bpp != 16 && bpp != 24 && bpp != 32))
            {
                throw new NotSupportedException(Properties.Resources.UnsupportedIconImage);
            }

            // For 8 bpp and below, the palette has colorsUsed entries if that is positive, else
            // 2^bpp; 4 bpp with colorsUsed 0 gives 16 entries of 4 bytes, so after a 40-byte
            // header the colour rows start at 104.
            var paletteCount = bpp <= 8 ? (colorsUsed > 0 ? colorsUsed : 1 << bpp) : 0;
            var xorOffset = headerSize + paletteCount * paletteEntrySize;
            // Rows are padded to 32 bits: width 20 at 4 bpp is 80 bits, so (80 + 31) / 32 * 4 = 12
            // bytes; the 1-bit mask row for width 20 is 4 bytes.
            var xorStride = (width * bpp + 31) / 32 * 4;
            var andOffset = xorOffset + xorStride * height;
            var andStride = (width + 31) / 32 * 4;
            // andOffset is where the colour rows end, so this rejects data too short to hold them.
            if (andOffset > dib.Length)
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }
            // Some icons leave the AND mask out; they are then opaque.
            var hasMask = andOffset + andStride * height <= dib.Length;

            var bitmap = new IconBitmap(width, height);
            // Set when any 32 bpp pixel has a non-zero alpha byte; the mask pass below depends on
            // it.
            var anyAlpha = false;
            for (var y = 0; y < height; y++)
            {
                // Rows are stored bottom-up.
                var row = xorOffset + (height - 1 - y) * xorStride;
                for (var x = 0; x < width; x++)
                {
                    uint pixel;
                    switch (bpp)
                    {
                        case 32:
                            pixel = BitConverter.ToUInt32(dib, row + x * 4);
                            anyAlpha |= Alpha(pixel) != 0;
                            break;
                        case 24:
                            // 24 bpp stores B, G, R bytes with no alpha, so the pixel is made
                            // opaque.
                            pixel = (uint)(dib[row + x * 3] | (dib[row + x * 3 + 1] << 8) | (dib[row + x * 3 + 2] << 16)) | 0xFF000000;
                            break;
                        case 16:
                            {
                                // 5-5-5, blue lowest.
                                var value = BitConverter.ToUInt16(dib, row + x * 2);
                                // Each 5-bit channel is scaled to 8 bits: 31 becomes 255 and 16
                                // becomes 16 * 255 / 31 = 131.
                                int b = (value & 0x1F) * 255 / 31, g = ((value >> 5) & 0x1F) * 255 / 31, r = ((value >> 10) & 0x1F) * 255 / 31;
                                pixel = (uint)(b | (g << 8) | (r << 16)) | 0xFF000000;
                                break;
                            }
                        default:
                            {
                                var bit = x * bpp;
                                // Indices are packed from the high bit down: at 4 bpp, x = 3 is
                                // bit 12, so byte 1 with shift 8 - 4 - 4 = 0, the low nibble.
                                var index = (dib[row + bit / 8] >> (8 - bpp - bit % 8)) & ((1 << bpp) - 1);
                                // An index past the palette count is rejected, for example index 5
                                // when colorsUsed is 2.
                                if (index >= paletteCount)
                                {
                                    throw new InvalidDataException(Properties.Resources.InvalidIconData);
                                }
                                var entry = headerSize + index * paletteEntrySize;
                                // Palette entries start with B, G, R; a 4-byte entry's fourth byte
                                // is skipped and the pixel is made opaque.
                                pixel = (uint)(dib[entry] | (dib[entry + 1] << 8) | (dib[entry + 2] << 16)) | 0xFF000000;
                                break;
                            }
                    }
                    bitmap.SetPixel(x, y, pixel);
                }
            }

            // A 32 bpp image with any alpha carries its own transparency; otherwise the AND mask
            // decides it.
            var useMask = hasMask && !(bpp == 32 && anyAlpha);
            for (var y = 0; y < height; y++)
            {
                var row = andOffset + (height - 1 - y) * andStride;
                for (var x = 0; x < width; x++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    // A 32 bpp image whose alpha bytes are all zero is treated as having no alpha,
                    // so its pixels are made opaque before the mask applies.
                    if (bpp == 32 && !anyAlpha)
                    {
                        pixel |= 0xFF000000;
                    }
                    // Mask bits run from the high bit down; a set bit makes the pixel fully
                    // transparent black.
                    if (useMask && ((dib[row + x / 8] >> (7 - x % 8)) & 1) != 0)
                    {
                        pixel = 0;
                    }
                    bitmap.SetPixel(x, y, pixel);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Returns a copy scaled to the given size.
        /// </summary>
        public IconBitmap Resize(int width, int height, ConversionMode mode)
        {
            // An unchanged size returns this same instance, so changing the result also changes
            // the source.
            if (width == Width && height == Height)
            {
                return this;
            }

            var result = new IconBitmap(width, height);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Fast picks the source pixel by integer division, e.g. 48 to 32 wide maps x =
                    // 31 to 31 * 48 / 32 = 46; otherwise destination x = 1 averages source x 1.5
                    // through 3.0.
                    result.SetPixel(x, y, mode == ConversionMode.Fast
                        ? GetPixel(x * Width / width, y * Height / height)
                        : AverageArea(x * (double)Width / width, y * (double)Height / height,
                                      (x + 1) * (double)Width / width, (y + 1) * (double)Height / height));
                }
            }
            return result;
        }

        /// <summary>
        /// Averages the source pixels under the rectangle, each weighted by its covered area and
        /// its alpha, so transparent pixels do not darken the edges.
        /// </summary>
        private uint AverageArea(double left, double top, double right, double bottom)
        {
            double b = 0, g = 0, r = 0, a = 0, area = 0;
            // Visits every source row and column the rectangle touches; h and w are the covered
            // fractions, so top 1.5 gives row 1 a height of 0.5.
            for (var y = (int)top; y < Math.Min(Height, (int)Math.Ceiling(bottom)); y++)
            {
                var h = Math.Min(bottom, y + 1) - Math.Max(top, y);
                for (var x = (int)left; x < Math.Min(Width, (int)Math.Ceiling(right)); x++)
                {
                    var w = Math.Min(right, x + 1) - Math.Max(left, x);
                    var weight = w * h;
                    var pixel = GetPixel(x, y);
                    var alpha = Alpha(pixel) / 255.0;
                    b += (pixel & 0xFF) * alpha * weight;
                    g += ((pixel >> 8) & 0xFF) * alpha * weight;
                    r += ((pixel >> 16) & 0xFF) * alpha * weight;
                    a += alpha * weight;
                    area += weight;
                }
            }
            // A fully transparent area returns 0, which also avoids dividing by zero below.
            if (a <= 0)
            {
                return 0;
            }
            // Dividing by the alpha-weighted total gives the colour of the opaque parts only;
            // alpha is the mean coverage, so half opaque and half transparent gives
            // Math.Round(127.5) = 128.
            return (uint)Math.Round(b / a) | ((uint)Math.Round(g / a) << 8) | ((uint)Math.Round(r / a) << 16)
                   | ((uint)Math.Round(a / area * 255) << 24);
        }

        /// <summary>
        /// Index of the nearest colour in <see cref="StandardPalette16" />.
        /// </summary>
        public static int NearestStandardColor(uint bgra)
        {
            // Alpha is ignored; only the colour channels are compared.
            int b = (int)(bgra & 0xFF), g = (int)((bgra >> 8) & 0xFF), r = (int)((bgra >> 16) & 0xFF);
            var best = 0;
            var bestDistance = int.MaxValue;
            for (var i = 0; i < 16; i++)
            {
                // The palette rows are R, G, B while the pixel holds B lowest, hence the swapped
                // indices; the strict comparison below keeps the lower index on ties, and grey
                // 0x60 maps to index 8, the 0x80 grey, at distance 3 * 32² = 3072.
                int dr = r - StandardPalette16[i, 0], dg = g - StandardPalette16[i, 1], db = b - StandardPalette16[i, 2];
                var distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }
    }
}

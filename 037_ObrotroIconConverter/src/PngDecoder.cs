using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// Reads PNG images (all colour types and bit depths, plain or interlaced) into 8-bit BGRA
    /// pixels, top row first.
    /// </summary>
    internal static class PngDecoder
    {
        private static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        // Adam7 passes: x start, y start, x step, y step.
        private static readonly int[,] Passes =
        {
            { 0, 0, 8, 8 }, { 4, 0, 8, 8 }, { 0, 4, 4, 8 }, { 2, 0, 4, 4 }, { 0, 2, 2, 4 }, { 1, 0, 2, 2 }, { 0, 1, 1, 2 }
        };

        public static bool IsPng(byte[] data, int offset = 0)
        {
            if (data == null || data.Length - offset < Signature.Length)
            {
                return false;
            }
            for (var i = 0; i < Signature.Length; i++)
            {
                if (data[offset + i] != Signature[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads width, height and bits per pixel from the IHDR chunk.
        /// </summary>
        public static void ReadHeader(byte[] png, out int width, out int height, out short bpp)
        {
            if (!IsPng(png) || png.Length < 33 || ReadAscii(png, 12) != "IHDR")
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }
            width = ReadInt32BigEndian(png, 16);
            height = ReadInt32BigEndian(png, 20);
            bpp = (short)(png[24] * Channels(png[25]));
        }

        public static IconBitmap Decode(byte[] png)
        {
            ReadHeader(png, out var width, out var height, out _);
            int bitDepth = png[24], colorType = png[25], interlace = png[28];
            var channels = Channels(colorType);
            if (width <= 0 || height <= 0 || channels == 0)
            {
                throw new InvalidDataException(Properties.Resources.InvalidIconData);
            }

            byte[] palette = null, transparency = null;
            var idat = new MemoryStream();
            var pos = 8;
            while (pos + 8 <= png.Length)
            {
                var length = ReadInt32BigEndian(png, pos);
                var type = ReadAscii(png, pos + 4);
                if (length < 0 || pos + 12L + length > png.Length)
                {
                    throw new InvalidDataException(Properties.Resources.InvalidIconData);
                }
                switch (type)
                {
                    case "PLTE":
                        palette = Slice(png, pos + 8, length);
                        break;
                    case "tRNS":
                        transparency = Slice(png, pos + 8, length);
                        break;
                    case "IDAT":
                        idat.Write(png, pos + 8, length);
                        break;
                }
                pos += 12 + length;
                if (type == "IEND")
                {
                    break;
                }
            }

            byte[] raw;
            idat.Position = 0;
#if NET48
            // No ZLibStream before .NET 6: the deflate data starts after the 2-byte zlib header.
            idat.Position = 2;
            using (var inflater = new DeflateStream(idat, CompressionMode.Decompress))
#else
            using (var inflater = new ZLibStream(idat, CompressionMode.Decompress))
#endif
            using (var output = new MemoryStream())
            {
                inflater.CopyTo(output);
                raw = output.ToArray();
            }

            var bitmap = new IconBitmap(width, height);
            var bitsPerPixel = bitDepth * channels;
            var filterUnit = Math.Max(1, bitsPerPixel / 8);
            var rawPos = 0;
            var passCount = interlace == 1 ? 7 : 1;
            for (var pass = 0; pass < passCount; pass++)
            {
                int x0 = 0, y0 = 0, dx = 1, dy = 1;
                if (interlace == 1)
                {
                    x0 = Passes[pass, 0];
                    y0 = Passes[pass, 1];
                    dx = Passes[pass, 2];
                    dy = Passes[pass, 3];
                }
                var passWidth = (width - x0 + dx - 1) / dx;
                var passHeight = (height - y0 + dy - 1) / dy;
                if (passWidth <= 0 || passHeight <= 0)
                {
                    continue;
                }

                var stride = (passWidth * bitsPerPixel + 7) / 8;
                var previous = new byte[stride];
                var line = new byte[stride];
                for (var row = 0; row < passHeight; row++)
                {
                    if (rawPos + 1 + stride > raw.Length)
                    {
                        throw new InvalidDataException(Properties.Resources.InvalidIconData);
                    }
                    var filter = raw[rawPos];
                    Buffer.BlockCopy(raw, rawPos + 1, line, 0, stride);
                    rawPos += 1 + stride;
                    Unfilter(filter, line, previous, filterUnit);

                    for (var col = 0; col < passWidth; col++)
                    {
                        bitmap.SetPixel(x0 + col * dx, y0 + row * dy,
                            ReadPixel(line, col, bitDepth, colorType, palette, transparency));
                    }

                    var swap = previous;
                    previous = line;
                    line = swap;
                }
            }

            return bitmap;
        }

        private static void Unfilter(byte filter, byte[] line, byte[] previous, int unit)
        {
            for (var i = 0; i < line.Length; i++)
            {
                int left = i >= unit ? line[i - unit] : 0;
                int up = previous[i];
                int upLeft = i >= unit ? previous[i - unit] : 0;
                switch (filter)
                {
                    case 0:
                        break;
                    case 1:
                        line[i] = (byte)(line[i] + left);
                        break;
                    case 2:
                        line[i] = (byte)(line[i] + up);
                        break;
                    case 3:
                        line[i] = (byte)(line[i] + ((left + up) >> 1));
                        break;
                    case 4:
                        line[i] = (byte)(line[i] + Paeth(left, up, upLeft));
                        break;
                    default:
                        throw new InvalidDataException(Properties.Resources.InvalidIconData);
                }
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            var p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        /// <summary>
        /// Returns the pixel as B, G, R, A packed into an int (B lowest).
        /// </summary>
        private static uint ReadPixel(byte[] line, int index, int bitDepth, int colorType, byte[] palette, byte[] transparency)
        {
            switch (colorType)
            {
                case 0:
                    {
                        var sample = ReadSample(line, index, bitDepth);
                        var gray = ScaleTo8(sample, bitDepth);
                        var alpha = transparency != null && transparency.Length >= 2 && sample == ((transparency[0] << 8) | transparency[1]) ? 0 : 255;
                        return Pack(gray, gray, gray, alpha);
                    }
                case 2:
                    {
                        int r = ReadSample(line, index * 3, bitDepth), g = ReadSample(line, index * 3 + 1, bitDepth), b = ReadSample(line, index * 3 + 2, bitDepth);
                        var alpha = transparency != null && transparency.Length >= 6
                            && r == ((transparency[0] << 8) | transparency[1])
                            && g == ((transparency[2] << 8) | transparency[3])
                            && b == ((transparency[4] << 8) | transparency[5]) ? 0 : 255;
                        return Pack(ScaleTo8(r, bitDepth), ScaleTo8(g, bitDepth), ScaleTo8(b, bitDepth), alpha);
                    }
                case 3:
                    {
                        var entry = ReadSample(line, index, bitDepth);
                        if (palette == null || entry * 3 + 2 >= palette.Length)
                        {
                            throw new InvalidDataException(Properties.Resources.InvalidIconData);
                        }
                        var alpha = transparency != null && entry < transparency.Length ? transparency[entry] : 255;
                        return Pack(palette[entry * 3], palette[entry * 3 + 1], palette[entry * 3 + 2], alpha);
                    }
                case 4:
                    {
                        var gray = ScaleTo8(ReadSample(line, index * 2, bitDepth), bitDepth);
                        return Pack(gray, gray, gray, ScaleTo8(ReadSample(line, index * 2 + 1, bitDepth), bitDepth));
                    }
                default:
                    return Pack(
                        ScaleTo8(ReadSample(line, index * 4, bitDepth), bitDepth),
                        ScaleTo8(ReadSample(line, index * 4 + 1, bitDepth), bitDepth),
                        ScaleTo8(ReadSample(line, index * 4 + 2, bitDepth), bitDepth),
                        ScaleTo8(ReadSample(line, index * 4 + 3, bitDepth), bitDepth));
            }
        }

        private static int ReadSample(byte[] line, int sampleIndex, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16:
                    return (line[sampleIndex * 2] << 8) | line[sampleIndex * 2 + 1];
                case 8:
                    return line[sampleIndex];
                default:
                    var bit = sampleIndex * bitDepth;
                    var shift = 8 - bitDepth - (bit % 8);
                    return (line[bit / 8] >> shift) & ((1 << bitDepth) - 1);
            }
        }

        private static int ScaleTo8(int sample, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16:
                    return sample >> 8;
                case 8:
                    return sample;
                default:
                    return sample * 255 / ((1 << bitDepth) - 1);
            }
        }

        private static uint Pack(int r, int g, int b, int a)
        {
            return (uint)(b | (g << 8) | (r << 16) | (a << 24));
        }

        private static int Channels(int colorType)
        {
            switch (colorType)
            {
                case 0:
                case 3:
                    return 1;
                case 2:
                    return 3;
                case 4:
                    return 2;
                case 6:
                    return 4;
                default:
                    return 0;
            }
        }

        private static int ReadInt32BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static string ReadAscii(byte[] data, int offset)
        {
            return System.Text.Encoding.ASCII.GetString(data, offset, 4);
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }
    }
}

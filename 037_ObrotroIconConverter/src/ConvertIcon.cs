using System;
using System.Collections.Generic;
using System.Drawing;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// Converts icons between the ICO container and the fixed-size "PNIcon" forms.
    /// </summary>
    /// <remarks>
    /// PNIcon V1 is 640 bytes: the AND mask (128 bytes) and then the colour data (512 bytes) of
    /// one 32 x 32 image at 4 bits per pixel in the standard 16-colour palette; rows bottom-up,
    /// padded as in a bitmap. PNIcon V2 is the same with true colour: the AND mask (128 bytes)
    /// and then 32 x 32 pixels of B, G, R, A (4096 bytes).
    /// </remarks>
    public static partial class ConvertIcon
    {
        internal const int PNIconSize = 32;
        internal const int PNIconMaskLength = PNIconSize * PNIconSize / 8;
        internal const int PNIconV1Length = PNIconMaskLength + PNIconSize * PNIconSize / 2;
        internal const int PNIconV2Length = PNIconMaskLength + PNIconSize * PNIconSize * 4;

        /// <summary>
        /// Returns the icon as an ICO file. Accepts an ICO file (returned as it is once its
        /// directory checks out), a PNG image, a PNIcon V1 or a PNIcon V2.
        /// </summary>
        /// <exception cref="ArgumentException">The data is none of these.</exception>
        public static byte[] ToIco(this byte[] iconData)
        {
            if (iconData == null)
            {
                throw new ArgumentNullException(nameof(iconData));
            }

            if (IcoFile.IsIco(iconData))
            {
                IcoFile.Read(iconData);
                return iconData;
            }
            if (PngDecoder.IsPng(iconData))
            {
                return IcoFile.Write(new[] { iconData });
            }
            if (iconData.Length == PNIconV1Length)
            {
                return IcoFile.Write(new[] { PNIconV1ToDib(iconData) });
            }
            if (iconData.Length == PNIconV2Length)
            {
                return IcoFile.Write(new[] { PNIconV2ToDib(iconData) });
            }
            throw new ArgumentException(Properties.Resources.InvalidIconData, nameof(iconData));
        }

        /// <summary>
        /// Returns the icon (anything <see cref="ToIco" /> takes) as a PNIcon V1: the best 32 x 32
        /// image for 16 colours, scaled if need be, and mapped onto the standard palette.
        /// </summary>
        public static byte[] ToPNIconV1(this byte[] icon)
        {
            var images = IcoFile.Read(ToIco(icon));
            var image = IcoFile.SelectBest(images, IconSize.S32, 4);

            // A 32 x 32, 16-colour bitmap in the standard palette is copied as it is, which keeps
            // pixels that invert the screen (mask set, colour not black).
            if (IsStandard16ColorDib(image))
            {
                var copy = new byte[PNIconV1Length];
                var colorOffset = 40 + 16 * 4;
                Buffer.BlockCopy(image, colorOffset + PNIconV1Length - PNIconMaskLength, copy, 0, PNIconMaskLength);
                Buffer.BlockCopy(image, colorOffset, copy, PNIconMaskLength, PNIconV1Length - PNIconMaskLength);
                return copy;
            }

            var bitmap = IconBitmap.Decode(image).Resize(PNIconSize, PNIconSize, ConversionMode.HighQuality);
            var result = new byte[PNIconV1Length];
            for (var y = 0; y < PNIconSize; y++)
            {
                var row = PNIconSize - 1 - y;
                for (var x = 0; x < PNIconSize; x++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    if (IconBitmap.Alpha(pixel) < 128)
                    {
                        // Transparent: mask bit set, colour 0.
                        result[row * 4 + x / 8] |= (byte)(0x80 >> (x % 8));
                        continue;
                    }
                    var index = IconBitmap.NearestStandardColor(pixel);
                    result[PNIconMaskLength + row * 16 + x / 2] |= (byte)(x % 2 == 0 ? index << 4 : index);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the icon (anything <see cref="ToIco" /> takes) as a PNIcon V2: the best
        /// 32 x 32 image in true colour, scaled if need be.
        /// </summary>
        public static byte[] ToPNIconV2(this byte[] icon)
        {
            var images = IcoFile.Read(ToIco(icon));
            var bitmap = IconBitmap.Decode(IcoFile.SelectBest(images, IconSize.S32, 32))
                .Resize(PNIconSize, PNIconSize, ConversionMode.HighQuality);

            var result = new byte[PNIconV2Length];
            for (var y = 0; y < PNIconSize; y++)
            {
                var row = PNIconSize - 1 - y;
                for (var x = 0; x < PNIconSize; x++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    if (IconBitmap.Alpha(pixel) < 128)
                    {
                        result[row * 4 + x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                    BitConverter.GetBytes(pixel).CopyTo(result, PNIconMaskLength + (row * PNIconSize + x) * 4);
                }
            }
            return result;
        }

        private static byte[] PNIconV1ToDib(byte[] pnIcon)
        {
            var palette = new byte[16 * 4];
            for (var i = 0; i < 16; i++)
            {
                palette[i * 4] = IconBitmap.StandardPalette16[i, 2];
                palette[i * 4 + 1] = IconBitmap.StandardPalette16[i, 1];
                palette[i * 4 + 2] = IconBitmap.StandardPalette16[i, 0];
            }
            return IcoFile.BuildDib(PNIconSize, PNIconSize, 4, palette,
                Slice(pnIcon, PNIconMaskLength, PNIconV1Length - PNIconMaskLength),
                Slice(pnIcon, 0, PNIconMaskLength));
        }

        private static byte[] PNIconV2ToDib(byte[] pnIcon)
        {
            return IcoFile.BuildDib(PNIconSize, PNIconSize, 32, null,
                Slice(pnIcon, PNIconMaskLength, PNIconV2Length - PNIconMaskLength),
                Slice(pnIcon, 0, PNIconMaskLength));
        }

        private static bool IsStandard16ColorDib(byte[] image)
        {
            if (PngDecoder.IsPng(image) || image.Length < 40 + 16 * 4 + PNIconV1Length
                || BitConverter.ToInt32(image, 0) != 40
                || !IcoFile.GetFormat(image).Equals(new IconFormatInfo(IconSize.S32, 4))
                || BitConverter.ToInt32(image, 16) != 0
                || (BitConverter.ToInt32(image, 32) != 0 && BitConverter.ToInt32(image, 32) != 16))
            {
                return false;
            }
            for (var i = 0; i < 16; i++)
            {
                if (image[40 + i * 4] != IconBitmap.StandardPalette16[i, 2]
                    || image[40 + i * 4 + 1] != IconBitmap.StandardPalette16[i, 1]
                    || image[40 + i * 4 + 2] != IconBitmap.StandardPalette16[i, 0])
                {
                    return false;
                }
            }
            return true;
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }
    }
}

/*
 * Describes an icon image format as a pixel size plus bits per pixel, compared by value rather
 * than by reference. Equals, GetHashCode and both operators share that value comparison, and a set
 * of fixed square sizes is also provided.
 */
using System;
using System.Drawing;


namespace Obrotro.IconConverter
{
    public sealed class IconFormatInfo
    {
        public IconFormatInfo(Size imageSize, short bpp)
        {
            ImageSize = imageSize;
            Bpp = bpp;
        }

        public Size ImageSize { get; private set; }
        public short Bpp { get; private set; }

        public override bool Equals(object obj)
        {
            IconFormatInfo rhs = obj as IconFormatInfo;
            if (rhs == null)
            {
                return false;
            }
            // Matching width, height and bpp make two instances equal; a 32x32 at 8 bpp equals any
            // other 32x32 at 8 bpp.
            return rhs.ImageSize == ImageSize && rhs.Bpp == Bpp;
        }

        public override int GetHashCode()
        {
            // XOR of both hashes gives equal instances equal hashes, as Equals requires.
            return ImageSize.GetHashCode() ^ Bpp.GetHashCode();
        }

        public override string ToString()
        {
            return Properties.Resources.IconFormatString(ImageSize.Width, ImageSize.Height, Bpp);
        }

        public static bool operator==(IconFormatInfo left, IconFormatInfo right)
        {
            // Object casts force a reference comparison and avoid recursing into this operator;
            // two nulls count as equal.
            if ((object)left == (object)right)
            {
                return true;
            }
            if ((object)left == null)
            {
                // Here right is non-null, so the two differ; a null right with non-null left
                // reaches Equals, which returns false.
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator!=(IconFormatInfo left, IconFormatInfo right)
        {
            return !(left == right);
        }
    }


    // The sizes are intentionally kept nonnull, so that we can use them as keys
    public static class IconSize
    {
        public static readonly Size S16 = new Size(16, 16);
        public static readonly Size S32 = new Size(32, 32);
        public static readonly Size S48 = new Size(48, 48);
        public static readonly Size S256 = new Size(256, 256);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// Inspects, splits and combines ICO files.
    /// </summary>
    public static class FormatIco
    {
        /// <summary>
        /// Returns the format (size and bits per pixel) of each image in the ICO file, in
        /// directory order; no icon (null, as a profile application without a default icon has)
        /// has no formats.
        /// </summary>
        public static IEnumerable<IconFormatInfo> GetIconFormatInfo(this byte[] ico)
        {
            if (ico == null)
            {
                return new IconFormatInfo[0];
            }
            return IcoFile.Read(ico).Select(IcoFile.GetFormat).ToList();
        }

        /// <summary>
        /// Splits the ICO file into one ICO file per format, in the order each format first
        /// appears; images of the same format stay together.
        /// </summary>
        public static IEnumerable<byte[]> SplitIcoByFormat(this byte[] ico)
        {
            return IcoFile.Read(ico)
                .GroupBy(IcoFile.GetFormat)
                .Select(group => IcoFile.Write(group.ToList()))
                .ToList();
        }

        /// <summary>
        /// Returns one ICO file holding the images of the first and then those of the second.
        /// </summary>
        public static byte[] CombineIcos(this byte[] first, byte[] second)
        {
            var images = IcoFile.Read(first);
            images.AddRange(IcoFile.Read(second));
            return IcoFile.Write(images);
        }
    }
}

using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Obrotro.IconConverter
{
    /// <summary>
    /// WPF rendering of icons; built in the net10.0-windows target only.
    /// </summary>
    public static partial class ConvertIcon
    {
        /// <summary>
        /// Renders the image of the icon that best fits the size and the display's colour depth,
        /// scaled to that size.
        /// </summary>
        /// <param name="iconData">Anything <see cref="ToIco" /> takes.</param>
        /// <param name="size">The size to render at.</param>
        /// <param name="bpp">The display's bits per pixel; 0 or less for true colour.</param>
        /// <param name="mode">How to scale the chosen image.</param>
        public static BitmapSource ToBitmapSource(byte[] iconData, System.Drawing.Size size, short bpp, ConversionMode mode)
        {
            if (size.Width <= 0 || size.Height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            var images = IcoFile.Read(ToIco(iconData));
            var bitmap = IconBitmap.Decode(IcoFile.SelectBest(images, size, bpp > 0 ? bpp : 32))
                .Resize(size.Width, size.Height, mode);

            var pixels = new byte[bitmap.Width * bitmap.Height * 4];
            for (var y = 0; y < bitmap.Height; y++)
            {
                for (var x = 0; x < bitmap.Width; x++)
                {
                    BitConverter.GetBytes(bitmap.GetPixel(x, y)).CopyTo(pixels, (y * bitmap.Width + x) * 4);
                }
            }

            var source = BitmapSource.Create(bitmap.Width, bitmap.Height, 96, 96, PixelFormats.Bgra32, null, pixels, bitmap.Width * 4);
            source.Freeze();
            return source;
        }
    }
}

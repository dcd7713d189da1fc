/*
 * Exposes one PNG, packed in another assembly, as a WPF bitmap.
 */
namespace Obrotro.GroupPolicy.Gui
{
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public static class ImageResources
    {
        /// <summary>
        /// Every read converts the pack URI again through the shared converter.
        /// </summary>
        public static BitmapSource SearchMagnifyH32Bit12X12Icon { get { return (BitmapSource)_converter.ConvertFrom("pack://application:,,,/Obrotro.GroupPolicy.MXFrameworkWindowsControls;component/Images/001_SearchMagnify_h32bit_12x12.png"); } }

        private static readonly ImageSourceConverter _converter = new ImageSourceConverter();
    }
}

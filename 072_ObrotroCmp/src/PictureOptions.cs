using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    /// <summary>
    /// A structure describing settings and limitations for picture capture.
    /// </summary>
    public class PictureOptions
    {
        /// <summary>
        /// Construct a new instance with default settings.
        /// </summary>
        public PictureOptions()
        {
            // Every default is either an enum Default value or 0 for a size, except Encoding,
            // which starts as Jpeg.
            Quality = CaptureQuality.Default;
            CameraSelection = CameraSelection.Default;
            Encoding = PictureImageFormat.Jpeg;
            // Leaving both sizes at 0 asks for no resize; a single 0 lets that side follow the
            // aspect ratio of the other.
            DesiredHeight = 0;
            DesiredWidth = 0;
            ThumbnailType = ThumbnailType.Default;
            // Thumbnail sizes are short to match the COM structure, so values above 32767 cannot
            // be stored.
            ThumbnailWidth = 0;
            ThumbnailHeight = 0;
        }

        /// <summary>
        /// The level of quality for the picture capture.
        /// </summary>
        public CaptureQuality Quality { get; set; }
        
        /// <summary>
        /// The camera that will be used to capture the image.
        /// </summary>
        public CameraSelection CameraSelection { get; set; }

        /// <summary>
        /// The desired image encoding type.
        /// </summary>
        public PictureImageFormat Encoding { get; set; }

        /// <summary>
        /// Specifies the desired witdth of the picture in pixels. If no value is specified, or if 0 is specified, the width of the picture will be resized according to aspect ratio and picture height
        /// </summary>
        public int DesiredWidth { get; set; }

        /// <summary>
        /// Specifies the desired height of the picture in pixels. If no value is specified, or if 0 is specified, the height of the picture will be resized according to aspect ratio and picture width
        /// </summary>
        public int DesiredHeight { get; set; }

        /// <summary>
        /// Specifies the type of thumbnail to capture
        /// </summary>
        public ThumbnailType ThumbnailType { get; set; }

        /// <summary>
        /// Specifies the width of the thumbnail to capture in pixels.
        /// </summary>
        public short ThumbnailWidth { get; set; }

        /// <summary>
        /// Specifies the height of the thumbnail to capture in pixels.
        /// </summary>
        public short ThumbnailHeight { get; set; }

        /// <summary>
        /// Each enum is cast by its numeric value, so the public enums must keep the same numbers
        /// as the CMP_ types or the client will receive different settings.
        /// </summary>
        internal CMP_CAPTURE_PICTURE_OPTIONS ToComType()
        {
            return new CMP_CAPTURE_PICTURE_OPTIONS
            {
                Quality = (CMP_CAPTURE_QUALITY) Quality,
                CameraSelection = (CMP_CAPTURE_CAMERA) CameraSelection,
                Encoding = (CMP_IMAGE_FORMAT)Encoding,
                DesiredHeight = DesiredHeight,
                DesiredWidth = DesiredWidth,
                ThumbnailType = (CMP_THUMBNAIL_TYPE) ThumbnailType,
                ThumbnailHeight = ThumbnailHeight,
                ThumbnailWidth = ThumbnailWidth
            };
        }
    }
}

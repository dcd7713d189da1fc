using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    /// <summary>
    /// A structure describing settings and limitations for video capture.
    /// </summary>
    public class VideoCaptureOptions
    {
        /// <summary>
        /// Construct a new instance with default settings.
        /// </summary>
        public VideoCaptureOptions()
        {
            // A DurationLimitSeconds of 0 means unlimited capture.
            CameraSelection = CameraSelection.Default;
            DurationLimitSeconds = 0;
            Encoding = VideoEncoding.Default;
            Quality = CaptureQuality.Default;
        }

        /// <summary>
        /// The camera that will be used to capture the video.
        /// </summary>
        public CameraSelection CameraSelection { get; set; }

        /// <summary>
        /// The maximum amount of time in seconds to capture.<para/>
        /// 0 indicates unlimited time.
        /// </summary>
        public int DurationLimitSeconds { get; set; }

        /// <summary>
        /// The video encoding.
        /// </summary>
        public VideoEncoding Encoding { get; set; }

        /// <summary>
        /// The level of quality for the video capture.
        /// </summary>
        public CaptureQuality Quality { get; set; }

        /// <summary>
        /// The desired size is always sent as 0, since this class exposes no resolution setting.
        /// </summary>
        internal CMP_CAPTURE_VIDEO_OPTIONS ToComType()
        {
            // The enum casts are by number, so VideoEncoding, CameraSelection and CaptureQuality
            // must stay numerically aligned with the COM enums.
            return new CMP_CAPTURE_VIDEO_OPTIONS
            {
                Quality = (CMP_CAPTURE_QUALITY) Quality,
                CameraSelection = (CMP_CAPTURE_CAMERA) CameraSelection,
                DurationLimit = DurationLimitSeconds,
                Encoding = (CMP_VIDEO_ENCODING) Encoding,
                DesiredHeight = 0,
                DesiredWidth = 0,
            };
        }
    }
}

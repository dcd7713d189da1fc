using Obrotro.Cmp.Interop;

namespace Obrotro.Cmp
{
    /// <summary>
    /// A structure describing settings and limitations for audio capture.
    /// </summary>
    public class AudioCaptureOptions
    {
        /// <summary>
        /// Construct a new instance with default settings.
        /// </summary>
        public AudioCaptureOptions()
        {
            // A duration of 0 means unlimited time, so the default capture has no time limit.
            DurationLimitSeconds = 0;
            Encoding = AudioEncoding.Default;
            Quality = CaptureQuality.Default;
        }

        /// <summary>
        /// The maximum amount of time in seconds to capture.<para/>
        /// 0 indicates unlimited time.
        /// </summary>
        public int DurationLimitSeconds { get; set; }

        /// <summary>
        /// The encoding for the audio will be captured.
        /// </summary>
        public AudioEncoding Encoding { get; set; }

        /// <summary>
        /// The level of quality for the audio capture.
        /// </summary>
        public CaptureQuality Quality { get; set; }

        /// <summary>
        /// The enums are cast by number, so AudioEncoding and CaptureQuality must keep the same
        /// numeric values as their COM counterparts.
        /// </summary>
        internal CMP_CAPTURE_AUDIO_OPTIONS ToComType()
        {
            return new CMP_CAPTURE_AUDIO_OPTIONS
            {
                DurationLimit = DurationLimitSeconds,
                Quality = (CMP_CAPTURE_QUALITY) Quality,
                Encoding = (CMP_AUDIO_ENCODING) Encoding
            };
        }
    }
}

/*
 * Managed mirrors of the CMP interop constants and packed structures, kept in one namespace for
 * marshaling. The enums give the integer values exchanged across the boundary: capability, device
 * property, button, orientation, keyboard, capture, channel, session, event and error codes. The
 * structs use sequential layout with Pack = 1, so fields sit back to back with no padding, and
 * each field's offset is the sum of the sizes before it. Nothing here holds state or runs code,
 * but reordering members or changing field types shifts values or offsets. Every enum without an
 * explicit base is int-sized and internal by default.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.Cmp.Interop
{
    #region Types/Enums/Structures

    #region Client Capabilities Enums and Structures

    /// <summary>
    /// Capability identifiers, numbered by position except where a value is given. The sequence
    /// runs 0 to 3, jumps to 5 at CAPID_ORIENTATION, and jumps again from CAPID_SMS (12) to 14. The
    /// last member, CAPID_SUPPORTED_ORIENTATIONS, is 21. A member inserted between explicit anchors
    /// would shift every later implicit value.
    /// </summary>
    enum CMP_CAP_ID
    {
        CAPID_UNKNOWN = 0,
        CAPID_INPUT,
        CAPID_DISPLAY_INFO,
        CAPID_DEVICE_INFO,
        /// <summary>
        /// The explicit 5 restarts the counter, so 4 has no name. CAPID_SCROLL_MODES is 6 and
        /// CAPID_SMS is 12.
        /// </summary>
        CAPID_ORIENTATION = 5,
        CAPID_SCROLL_MODES,
        CAPID_BUTTON_SET_TARGET,
        CAPID_VIEWPORT,
        CAPID_DYNAMIC_DISPLAY,
        CAPID_PICKER_CONTROL,
        CAPID_PHONE_CALL,
        CAPID_SMS,
        /// <summary>
        /// Explicit 14 skips 13, so CAPID_NOTIFICATION through CAPID_SUPPORTED_ORIENTATIONS become
        /// 15 to 21.
        /// </summary>
        CAPID_TAKE_PICTURE = 14,
        CAPID_NOTIFICATION,
        CAPID_RECEIVER_CONTROLS,
        CAPID_EVENT_FILTER,
        CAPID_VIRTUAL_DEVICE,
        CAPID_CAPTURE,
        CAPID_DEVICE_DEFAULTS,
        CAPID_SUPPORTED_ORIENTATIONS,
    };

    /// <summary>
    /// Boolean device property ids start at 0x1001 and count up by one through the thirty members.
    /// CMP_DEVICE_WIRELESS_PHONE ends at 0x1001 + 29 = 0x101E. This range never overlaps the string
    /// property ids, which run 1 to 6.
    /// </summary>
    enum CMP_DEV_BOOL_PROP_ID
    {
        /// <summary>
        /// FIRST and LAST are aliases that share values with real members, so a range check reads
        /// FIRST &lt;= id &amp;&amp; id &lt;= LAST. Because two names share one value,
        /// Enum.ToString may return either name for 0x1001.
        /// </summary>
        CMP_DEVICE_BOOL_PROP_ID_FIRST = 0x1001,

        CMP_DEVICE_3G = CMP_DEVICE_BOOL_PROP_ID_FIRST,
        CMP_DEVICE_4G,
        CMP_DEVICE_ACCELEROMETER,
        CMP_DEVICE_AUDIO_OUTPUT,
        CMP_DEVICE_BATTERY,
        CMP_DEVICE_BLUETOOTH,
        CMP_DEVICE_CAMERA,
        CMP_DEVICE_CAMERA_BACK,
        CMP_DEVICE_CAMERA_FRONT,
        CMP_DEVICE_COMPASS,
        CMP_DEVICE_COMPONENT_VIDEO,
        CMP_DEVICE_COMPOSITE_VIDEO,
        CMP_DEVICE_GSM,
        CMP_DEVICE_GPS,
        CMP_DEVICE_GYROSCOPE,
        CMP_DEVICE_HDMI_VIDEO,
        CMP_DEVICE_MICRO_SD_CARD,
        CMP_DEVICE_MICROPHONE,
        CMP_DEVICE_MMS,
        CMP_DEVICE_MOUSE,
        CMP_DEVICE_MULTI_TOUCH,
        CMP_DEVICE_ORIENTATION_CHANGES,
        CMP_DEVICE_PHYSICAL_KEYBOARD,
        CMP_DEVICE_SENSOR_LIGHT,
        CMP_DEVICE_SIM,
        CMP_DEVICE_SMS,
        CMP_DEVICE_TOUCH_SCREEN,
        CMP_DEVICE_TRACKBALL,
        CMP_DEVICE_WIFI,
        CMP_DEVICE_WIRELESS_PHONE,

        /// <summary>
        /// Must be moved to any member appended after CMP_DEVICE_WIRELESS_PHONE, or range checks
        /// will exclude the new id.
        /// </summary>
        CMP_DEVICE_BOOL_PROP_ID_LAST = CMP_DEVICE_WIRELESS_PHONE,
    };

    /// <summary>
    /// String property ids run 1 to 6. FIRST and LAST alias CMP_DEVICE_MANUFACTURER and
    /// CMP_DEVICE_BLUETOOTH_MAC_ADDRESS for bounds checks.
    /// </summary>
    enum CMP_DEV_STRING_PROP_ID
    {
        CMP_DEVICE_STRING_PROP_ID_FIRST = 1,

        CMP_DEVICE_MANUFACTURER = CMP_DEVICE_STRING_PROP_ID_FIRST,
        CMP_DEVICE_MODEL,
        CMP_DEVICE_SERIAL_NUMBER,
        CMP_DEVICE_GIVEN_NAME,
        CMP_DEVICE_WIFI_MAC_ADDRESS,
        CMP_DEVICE_BLUETOOTH_MAC_ADDRESS,

        CMP_DEVICE_STRING_PROP_ID_LAST = CMP_DEVICE_BLUETOOTH_MAC_ADDRESS,
    };

    /// <summary>
    /// Numbering starts at 1, so default(CMP_BUTTON_ID), which is 0, matches no named button.
    /// </summary>
    enum CMP_BUTTON_ID
    {
        CMP_BUTTON_BACK = 1,
        CMP_BUTTON_SEARCH = 2,
        CMP_BUTTON_HOME = 3,
        CMP_BUTTON_MENU = 4,
    };

    /// <summary>
    /// Two targets with no zero member. An uninitialised value is 0 and matches neither.
    /// </summary>
    enum CMP_BUTTON_TARGET
    {
        CMP_BUTTON_TARGET_HOST = 1,
        CMP_BUTTON_TARGET_CLIENT = 2,
    };

    /// <summary>
    /// Four ints with no padding make 16 bytes. Right and Bottom are stored as edges, not as a
    /// width and height.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_DISPLAY_RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    };

    /// <summary>
    /// Two ints, 8 bytes. The coordinates are named Left and Top rather than X and Y.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_DISPLAY_POINT
    {
        public int Left;
        public int Top;
    };

    /// <summary>
    /// Position codes 0 to 4, where 0 is the unknown state.
    /// </summary>
    enum CMP_ORIENTATION_POSITION
    {
        CMP_ORIENTATION_UNKNOWN = 0,
        CMP_ORIENTATION_PORTRAIT = 1,
        CMP_ORIENTATION_PORTRAIT_UPSIDE_DOWN = 2,
        CMP_ORIENTATION_LANDSCAPE_LEFT = 3,
        CMP_ORIENTATION_LANDSCAPE_RIGHT = 4,
    };

    /// <summary>
    /// Three Int16 fields pack to 6 bytes. They are typed as Int16 rather than as
    /// CMP_ORIENTATION_POSITION, so enum values must be cast in and out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_ORIENTATION_DATA
    {
        public Int16 DeviceOrientation;
        public Int16 AppOrientation;
        public Int16 OrientationFlags;
    };

    /// <summary>
    /// Scroll modes 1 to 3. Zero is not a named mode.
    /// </summary>
    enum CMP_SCROLL_MODE
    {
        CMP_SCROLLMODE_MOUSEWHEEL = 1,
        CMP_SCROLLMODE_DRAG = 2,
        CMP_SCROLLMODE_PAN = 3,
    };

    /// <summary>
    /// Keyboard types 0 to 9 by position, with 0 as unknown.
    /// </summary>
    enum CMP_KEYBOARD_TYPE
    {
        CMP_KYBD_TYPE_UNKNOWN = 0,
        CMP_KYBD_TYPE_PHYSICAL,
        CMP_KYBD_TYPE_STANDARD,
        CMP_KYBD_TYPE_NUMBER_PAD,
        CMP_KYBD_TYPE_PHONE_PAD,
        CMP_KYBD_TYPE_URL,
        CMP_KYBD_TYPE_EMAIL,
        CMP_KYBD_TYPE_PHONE_NAME,
        CMP_KYBD_TYPE_NUMBERS_PUNC,
        CMP_KYBD_TYPE_DECIMAL_POINT,
    };

    /// <summary>
    /// Auto-capitalisation modes 0 to 3, where 0 means none.
    /// </summary>
    enum CMP_KEYBOARD_AUTOCAPS
    {
        CMP_KYBD_AUTO_CAPITAL_NONE = 0,
        CMP_KYBD_AUTO_CAPITAL_WORDS = 1,
        CMP_KYBD_AUTO_CAPITAL_SENTENCES = 2,
        CMP_KYBD_AUTO_CAPITAL_LETTERS = 3,
    };

    /// <summary>
    /// Return key styles 1 to 9. Zero has no name.
    /// </summary>
    enum CMP_KEYBOARD_RETURNKEY
    {
        CMP_KYBD_RETURN_KEY_DEFAULT = 1,
        CMP_KYBD_RETURN_KEY_GO = 2,
        CMP_KYBD_RETURN_KEY_GOOGLE = 3,
        CMP_KYBD_RETURN_KEY_JOIN = 4,
        CMP_KYBD_RETURN_KEY_NEXT = 5,
        CMP_KYBD_RETURN_KEY_ROUTE = 6,
        CMP_KYBD_RETURN_KEY_SEARCH = 7,
        CMP_KYBD_RETURN_KEY_SEND = 8,
        CMP_KYBD_RETURN_KEY_DONE = 9,
    };

    /// <summary>
    /// With Pack = 1 the Int16 flags leave the following enum unaligned. The offsets are KybdType
    /// 0, KybdFlags 4, KybdAutoCaps 6, KybdReturnKey 10 and EditFieldRect 14, for 30 bytes in
    /// total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_KEYBOARD_STATE
    {
        public CMP_KEYBOARD_TYPE KybdType;
        public Int16 KybdFlags;
        public CMP_KEYBOARD_AUTOCAPS KybdAutoCaps;
        public CMP_KEYBOARD_RETURNKEY KybdReturnKey;
        public CMP_DISPLAY_RECT EditFieldRect;
    };

    /// <summary>
    /// Implicit values make UNAVAILABLE 0, so a zeroed state reads as unavailable.
    /// </summary>
    enum CMP_PICTURE_STATE
    {
        CMP_PICTURE_STATE_UNAVAILABLE,
        CMP_PICTURE_STATE_READY,
    };

    /// <summary>
    /// Each value is a single bit, and CMP_NOTIFICATION_ALL_FLAGS is their OR: 1 | 2 | 4 | 8 = 0xF.
    /// The enum has no Flags attribute, so a combination such as 0x3 prints as a number, not as
    /// names.
    /// </summary>
    enum CMP_NOTIFICATION_FLAGS
    {
        CMP_NOTIFICATION_FLAG_LIGHT = 0x00000001,
        CMP_NOTIFICATION_FLAG_VIBRATE = 0x00000002,
        CMP_NOTIFICATION_FLAG_AUDIO = 0x00000004,
        CMP_NOTIFICATION_FLAG_TEXT = 0x00000008,
        CMP_NOTIFICATION_ALL_FLAGS = 0x0000000F,
    };

    /// <summary>
    /// Values 0 to 5 line up one-to-one with the public ThumbnailType enum (None = 0 through Custom
    /// = 5), so a plain cast converts between them.
    /// </summary>
    enum CMP_THUMBNAIL_TYPE
    {
        CMP_THUMBNAIL_NONE = 0,
        CMP_THUMBNAIL_DEFAULT,
        CMP_THUMBNAIL_SMALL,
        CMP_THUMBNAIL_MEDIUM,
        CMP_THUMBNAIL_LARGE,
        CMP_THUMBNAIL_CUSTOM,
    };

    #endregion

    #region Client Display Enums and Structures

    /// <summary>
    /// Packed size is 36 bytes, with the four Int16 fields breaking int alignment. The offsets are
    /// Length 0, MetricsFlags 2, DeviceOrientation 4, PixelWidth 6, PixelHeight 10, ColorDepth 14,
    /// WidthMilliInches 16, HeightMilliInches 20, PixelsPerInch 24, HorizontalPixelsPerInch 28 and
    /// VerticalPixelsPerInch 32.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_DISPLAY_SETTINGS
    {
        public Int16 Length;
        public Int16 MetricsFlags;
        public Int16 DeviceOrientation;
        public int PixelWidth;
        public int PixelHeight;
        public Int16 ColorDepth;
        public int WidthMilliInches;
        public int HeightMilliInches;
        public int PixelsPerInch;
        public int HorizontalPixelsPerInch;
        public int VerticalPixelsPerInch;
    };

    #endregion

    #region Client Capture Enums and Structures

    /// <summary>
    /// Two image formats, 1 and 2. Zero is not a named format.
    /// </summary>
    enum CMP_IMAGE_FORMAT
    {
        CMP_IMAGE_FORMAT_JPEG = 1,
        CMP_IMAGE_FORMAT_PNG = 2,
    };

    /// <summary>
    /// 0 is the default camera, followed by front as 1 and back as 2.
    /// </summary>
    enum CMP_CAPTURE_CAMERA
    {
        CMP_CAPTURE_CAMERA_DEFAULT = 0,
        CMP_CAPTURE_CAMERA_FRONT,
        CMP_CAPTURE_CAMERA_BACK,
    };

    /// <summary>
    /// Quality levels step by 5 from 0 to 100. The quarter points carry words rather than numbers:
    /// 25 is LOW, 50 is MEDIUM, 75 is HIGH and 100 is MAXIMUM. Any int can still be cast in, so
    /// values off the grid are not rejected here.
    /// </summary>
    enum CMP_CAPTURE_QUALITY
    {
        CMP_CAPTURE_QUALITY_DEFAULT = 0,
        CMP_CAPTURE_QUALITY_05 = 5,
        CMP_CAPTURE_QUALITY_10 = 10,
        CMP_CAPTURE_QUALITY_15 = 15,
        CMP_CAPTURE_QUALITY_20 = 20,
        CMP_CAPTURE_QUALITY_LOW = 25,
        CMP_CAPTURE_QUALITY_30 = 30,
        CMP_CAPTURE_QUALITY_35 = 35,
        CMP_CAPTURE_QUALITY_40 = 40,
        CMP_CAPTURE_QUALITY_45 = 45,
        CMP_CAPTURE_QUALITY_MEDIUM = 50,
        CMP_CAPTURE_QUALITY_55 = 55,
        CMP_CAPTURE_QUALITY_60 = 60,
        CMP_CAPTURE_QUALITY_65 = 65,
        CMP_CAPTURE_QUALITY_70 = 70,
        CMP_CAPTURE_QUALITY_HIGH = 75,
        CMP_CAPTURE_QUALITY_80 = 80,
        CMP_CAPTURE_QUALITY_85 = 85,
        CMP_CAPTURE_QUALITY_90 = 90,
        CMP_CAPTURE_QUALITY_95 = 95,
        CMP_CAPTURE_QUALITY_MAXIMUM = 100,
    };

    /// <summary>
    /// Six int-sized fields followed by two Int16 fields make 28 bytes. ThumbnailWidth sits at 24
    /// and ThumbnailHeight at 26. Because those two are Int16, a thumbnail dimension above 32767
    /// cannot be represented.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_CAPTURE_PICTURE_OPTIONS
    {
        public CMP_CAPTURE_QUALITY Quality;
        public CMP_CAPTURE_CAMERA CameraSelection;
        public CMP_IMAGE_FORMAT Encoding;
        public int DesiredWidth;
        public int DesiredHeight;
        public CMP_THUMBNAIL_TYPE ThumbnailType;
        public Int16 ThumbnailWidth;
        public Int16 ThumbnailHeight;
    };

    /// <summary>
    /// Values 0 to 7 are all given explicitly, so reordering members keeps their numbers.
    /// </summary>
    enum CMP_AUDIO_ENCODING
    {
        // Default indicates to the client that it may select the
        // default audio encoding supported.
        CMP_AUDIO_ENCODING_DEFAULT = 0,

        // MPEG-4 file recording, with AAC audio encoding.
        CMP_AUDIO_ENCODING_MPEG4 = 1,

        // MP3 File recording.
        CMP_AUDIO_ENCODING_MP3 = 2,

        // 3GPP file recording.
        CMP_AUDIO_ENCODING_3GPP = 3,

        // Raw PCM WAV audio file recording.
        CMP_AUDIO_ENCODING_WAV = 4,

        // Raw ADTS AAC file recording
        CMP_AUDIO_ENCODING_AAC_ADTS = 5,

        // AMR-NB file recording (AMR Narrow Band)
        CMP_AUDIO_ENCODING_AMR_NB = 6,

        // AMR-WB file recording (AMR Wide Band)
        CMP_AUDIO_ENCODING_AMR_WB = 7,
    };

    /// <summary>
    /// Values 0 to 4 match the public VideoEncoding enum (Default = 0 through ThreeGPP = 4)
    /// one-to-one.
    /// </summary>
    enum CMP_VIDEO_ENCODING
    {
        // Default indicates to the client that it may select the
        // default video encoding supported.
        CMP_VIDEO_ENCODING_DEFAULT = 0,

        // MPEG4 file recording, with H.264/AVC video encoding.
        CMP_VIDEO_ENCODING_MPEG4 = 1,

        // H.264/AVC file recording.
        CMP_VIDEO_ENCODING_H264 = 2,

        // H.263 file recording.
        CMP_VIDEO_ENCODING_H263 = 3,

        // 3GPP file recording.
        CMP_VIDEO_ENCODING_3GPP = 4,
    };

    /// <summary>
    /// Three 4-byte fields make 12 bytes: Quality at 0, Encoding at 4 and DurationLimit at 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_CAPTURE_AUDIO_OPTIONS
    {
        // Quality adjusts the encoding bit rate.
        public CMP_CAPTURE_QUALITY Quality;

        // Audio encoding is default, raw PCM, MPEG-4/AAC, MP3, 3GPP.
        public CMP_AUDIO_ENCODING Encoding;

        // DurationLimit is in milliseconds.  0=No limit.
        public Int32 DurationLimit;
    };

    /// <summary>
    /// Six int-sized fields make 24 bytes, in the order Quality, CameraSelection, Encoding,
    /// DesiredWidth, DesiredHeight, DurationLimit. An all-zero instance asks for default quality,
    /// camera and encoding, with no size preference and no time limit.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMP_CAPTURE_VIDEO_OPTIONS
    {
        // Quality adjusts the encoding bit rate.
        public CMP_CAPTURE_QUALITY Quality;

        // Enables either the front or back camera, if the device has
        // two cameras.
        public CMP_CAPTURE_CAMERA CameraSelection;

        // Video encoding is default, MPEG4/H264, H263, 3GPP.
        public CMP_VIDEO_ENCODING Encoding;

        // Desired capture width and height.  0=No Preference.
        public int DesiredWidth;
        public int DesiredHeight;

        // DurationLimit is in milliseconds.  0=No limit.
        public int DurationLimit;
    };

    #endregion

    #region Client Channel Enums and Structures

    /// <summary>
    /// Channel states 0 to 4 by position. A zeroed value reads as INITIAL.
    /// </summary>
    enum CMP_CHANNEL_STATE
    {
        CMP_CHANNEL_STATE_INITIAL,
        CMP_CHANNEL_STATE_CONNECTED,
        CMP_CHANNEL_STATE_DISCONNECTED,
        CMP_CHANNEL_STATE_BOUND,
        CMP_CHANNEL_STATE_BIND_FAILURE
    };

    #endregion

    #region Session Enums

    /// <summary>
    /// IGNORE_FOREGROUND_CHECK shares the value 1 with SessionOption.IgnoreForegroundCheck.
    /// DISABLE_CACHE (2) has no public counterpart, and SessionOption.Unknown (0) has no entry
    /// here.
    /// </summary>
    enum CMP_SESSION_OPTION
    {
        CMP_SESSION_OPTION_IGNORE_FOREGROUND_CHECK = 1,
        CMP_SESSION_OPTION_DISABLE_CACHE = 2,
    };

    /// <summary>
    /// Session states are numbered explicitly 0 to 7, with 0 as the initial state.
    /// </summary>
    enum CMP_SESSION_STATE
    {
        CMP_SESSION_STATE_INITIAL = 0,
        CMP_SESSION_STATE_CONNECTED = 1,
        CMP_SESSION_STATE_DISCONNECTED = 2,
        CMP_SESSION_STATE_LOCKED = 3,
        CMP_SESSION_STATE_UNLOCKED = 4,
        CMP_SESSION_STATE_LOGGED_ON = 5,
        CMP_SESSION_STATE_LOGGED_OFF = 6,
        CMP_SESSION_STATE_CONSOLE = 7,
    };

    #endregion

    #region Event ID

    /// <summary>
    /// Event ids occupy a block from 0xF800. Every value is explicit, so 0xF80A, 0xF80E and 0xF80F
    /// are unused and adding a member cannot renumber others. CMP_EVENT_ALL, 0xFFFF, lies outside
    /// the consecutive block.
    /// </summary>
    enum CMP_EVENT_ID
    {
        CMP_EVENT_BUTTON_PRESSED = 0xF800,
        CMP_EVENT_DISPLAY_SETTINGS_CHANGED = 0xF801,
        CMP_EVENT_ORIENTATION_CHANGED = 0xF802,
        CMP_EVENT_SCROLL_MODE_CHANGED = 0xF803,
        CMP_EVENT_KEYBOARD_STATE_CHANGED = 0xF804,
        CMP_EVENT_VIEWPORT_CHANGED = 0xF805,
        CMP_EVENT_VIEWPORT_ORIGIN_CHANGED = 0xF806,
        CMP_EVENT_BUTTON_TARGET_CHANGED = 0xF807,
        CMP_EVENT_CONTROL_STATE_CHANGED = 0xF808,
        CMP_EVENT_SMS_STARTED = 0xF809,
        CMP_EVENT_PHONE_CALL_STARTED = 0xF80B,
        CMP_EVENT_PICKER_CONTROL_STATE_CHANGED = 0xF80C,
        CMP_EVENT_CAMERA_PICTURE_TAKEN = 0xF80D,
        CMP_EVENT_FILTER_CHANGED = 0xF810,
        CMP_EVENT_USER_NOTIFIED = 0xF811,
        CMP_EVENT_CAMERA_PICTURE_REMOVED = 0xF812,
        CMP_EVENT_SESSION_STATE_CHANGED = 0xF813,
        CMP_EVENT_CHANNEL_STATE_CHANGED = 0xF814,
        CMP_EVENT_PICTURE_CAPTURED = 0xF815,
        CMP_EVENT_VIDEO_CAPTURED = 0xF816,
        CMP_EVENT_AUDIO_CAPTURED = 0xF817,
        CMP_EVENT_SUPPORTED_ORIENTATIONS_CHANGED = 0xF818,
        CMP_EVENT_ALL = 0xFFFF,
    };

    #endregion

    #region Error ID

    /// <summary>
    /// The upper 16 bits select a category and the lower 16 bits the error within it. Each category
    /// opens with a *_NO_ERROR member whose low word is 0. For example, CMP_ERROR_NO_CAMERA is
    /// 0x00020002, so (value &gt;&gt; 16) gives 2, the camera block, and (value &amp; 0xFFFF) gives
    /// 2, the second camera error. Only CMP_NO_ERROR is 0 overall.
    /// </summary>
    enum CMP_ERROR_ID
    {
        /// <summary>
        /// Category 0 holds the common errors 0x01 to 0x3A, and also the file and network errors
        /// that continue its numbering.
        /// </summary>
        CMP_NO_ERROR = 0x00000000,

        // common errors
        CMP_ERROR_INVALID_FUNCTION = 0x00000001,
        CMP_ERROR_NOT_FOUND = 0x00000002,
        CMP_ERROR_NOT_SUPPORTED = 0x00000003,
        CMP_ERROR_INVALID_PARAMETER = 0x00000004,
        CMP_ERROR_NULL_PARAMETER = 0x00000005,
        CMP_ERROR_COM_INITIALIZE = 0x00000006,
        CMP_ERROR_COM_CREATE_INSTANCE = 0x00000007,
        CMP_ERROR_CONVERTING_UTF8 = 0x00000008,
        CMP_ERROR_CONVERTING_UTF16_TO_UTF8 = 0x00000009,
        CMP_ERROR_MISSING_INTERFACE = 0x0000000A,
        CMP_ERROR_INVALID_SIZE = 0x0000000B,
        CMP_ERROR_ACCESS_DENIED = 0x0000000C,
        CMP_ERROR_REGISTERING_INTERFACES = 0x0000000D,
        CMP_ERROR_TIMEOUT = 0x0000000E,
        CMP_ERROR_UTF8_TO_UTF16_LENGTH = 0x0000000F,
        CMP_ERROR_UTF16_TO_UTF8_LENGTH = 0x00000010,
        CMP_ERROR_BUFFER_TOO_SMALL = 0x00000011,
        CMP_ERROR_NOT_ENOUGH_MEMORY = 0x00000012,
        CMP_ERROR_NOT_FOREGROUND_WINDOW = 0x00000013,
        CMP_ERROR_SESSION_NOT_FOUND = 0x00000014,
        CMP_ERROR_SYSTEM_HOOK_FAILED = 0x00000015,
        CMP_ERROR_NOT_CONNECTED = 0x00000016,
        CMP_ERROR_INVALID_HANDLE = 0x00000017,
        CMP_ERROR_GETTING_SAFEARRAY_ELEMENT = 0x00000018,
        CMP_ERROR_BUFFER_OVERFLOW = 0x00000019,
        CMP_ERROR_PACKET_FIELD = 0x0000001A,
        CMP_ERROR_UNRECOGNIZED_STORAGE_PATH = 0x0000001B,
        CMP_ERROR_PACKET_TOO_SMALL = 0x0000001C,
        CMP_ERROR_GETTING_API_VERSION = 0x0000001D,
        CMP_ERROR_CREATING_OBJECT = 0x0000001E,
        CMP_ERROR_INVALID_PACKET_FIELD_OFFSET = 0x0000001F,
        CMP_ERROR_INVALID_PACKET_FIELD_LENGTH = 0x00000020,
        CMP_ERROR_PACKET_TOO_BIG = 0x00000021,
        CMP_ERROR_FILE_NOT_FOUND = 0x00000022,
        CMP_ERROR_INTERNAL_ERROR = 0x00000023,
        CMP_ERROR_SERVICE_DOES_NOT_EXIST = 0x00000024,
        CMP_ERROR_GET_FILE_PATH = 0x00000025,
        CMP_ERROR_BIND_RESPONSE_PACKET = 0x00000026,
        CMP_ERROR_PICKER_SHOW_PACKET = 0x00000027,
        CMP_ERROR_INVALID_PROCESS_ID = 0x00000028,
        CMP_ERROR_INSUFFICIENT_BUFFER = 0x00000029,
        CMP_ERROR_INVALID_FLAGS = 0x0000002A,
        CMP_ERROR_NO_UNICODE_TRANSLATION = 0x0000002B,

        // file errors
        CMP_ERROR_CLIENT_DRIVE_UNAVAILABLE = 0x0000002C,
        CMP_ERROR_SD_CARD_UNMOUNTED = 0x0000002D,

        // network errors
        CMP_ERROR_NETWORK_ENUMERATE = 0x0000002E,

        CMP_ERROR_NOT_CONTAINER = 0x0000002F,

        CMP_ERROR_NO_NETWORK = 0x00000030,
        CMP_ERROR_INVALID_ADDRESS = 0x00000031,

        CMP_ERROR_NO_MORE_ITEMS = 0x00000032,
        CMP_ERROR_MORE_DATA = 0x00000033,
        CMP_ERROR_LOADING_DLL = 0x00000034,
        CMP_ERROR_INTERFACE_NOT_AVAILABLE = 0x00000035,
        CMP_ERROR_GENERATING_HASH_VALUE = 0x00000036,
        CMP_ERROR_GENERATING_RANDOM_DATA = 0x00000037,
        CMP_ERROR_CREATING_INTERNAL_CLASS = 0x00000038,
        CMP_ERROR_CREATING_INTERNAL_WINDOW = 0x00000039,
        CMP_ERROR_CREATING_THREAD = 0x0000003A,

        /// <summary>
        /// Button category, high word 0x0001. A value of 0x00010000 means no button error but is
        /// non-zero, so a plain != 0 test would count it as a failure.
        /// </summary>
        CMP_BUTTON_NO_ERROR = 0x00010000,
        CMP_ERROR_UNSUPPORTED_BUTTON_ID = 0x00010001,
        CMP_ERROR_SET_BUTTON_TARGET = 0x00010002,
        CMP_ERROR_GET_BUTTON_TARGET = 0x00010003,
        CMP_ERROR_GET_BUTTON_TARGET_TIMEOUT = 0x00010004,

        /// <summary>
        /// Camera category 0x0002. The sequence then skips 0x0003, so the next block is device
        /// errors at 0x0004.
        /// </summary>
        CMP_CAMERA_NO_ERROR = 0x00020000,
        CMP_ERROR_TAKE_PICTURE = 0x00020001,
        CMP_ERROR_NO_CAMERA = 0x00020002,
        CMP_ERROR_UNSUPPORTED_IMAGE_FORMAT = 0x00020003,
        CMP_ERROR_GET_PICTURE_FILENAME = 0x00020004,
        CMP_ERROR_GET_PICTURE_FILENAME_TIMEOUT = 0x00020005,
        CMP_ERROR_CANCEL_TAKE_PICTURE = 0x00020006,
        CMP_ERROR_REMOVE_PICTURE = 0x00020007,
        CMP_ERROR_GET_PICTURE_STATE_TIMEOUT = 0x00020008,
        CMP_ERROR_GET_PICTURE_STATE = 0x00020009,

        CMP_DEVICE_NO_ERROR = 0x00040000,
        CMP_ERROR_INVALID_PROP_ID = 0x00040001,
        CMP_ERROR_INVALID_PROPERTY_TYPE = 0x00040002,
        CMP_ERROR_GET_DEVICE_STRING = 0x00040003,
        CMP_ERROR_GET_DEVICE_STRING_TIMEOUT = 0x00040004,
        CMP_ERROR_GET_DEVICE_BOOL = 0x00040005,
        CMP_ERROR_GET_DEVICE_BOOL_TIMEOUT = 0x00040006,
        CMP_ERROR_UNSUPPORTED_PROP_ID = 0x00040007,

        /// <summary>
        /// Display category 0x0005. Keyboard follows at 0x0007, so 0x0006 is unused.
        /// </summary>
        CMP_DISPLAY_NO_ERROR = 0x00050000,
        CMP_ERROR_SET_SCROLL_MODE = 0x00050001,
        CMP_ERROR_SET_ORIENTATION = 0x00050002,
        CMP_ERROR_GET_ORIENTATION = 0x00050003,
        CMP_ERROR_SET_VIEWPORT_ORIGIN = 0x00050004,
        CMP_ERROR_GET_ORIENTATION_TIMEOUT = 0x00050005,
        CMP_ERROR_GET_SCROLL_MODE = 0x00050006,
        CMP_ERROR_GET_SCROLL_MODE_TIMEOUT = 0x00050007,
        CMP_ERROR_GET_VIEWPORT_ORIGIN = 0x00050008,
        CMP_ERROR_GET_VIEWPORT_ORIGIN_TIMEOUT = 0x00050009,
        CMP_ERROR_GET_DISPLAY_SETTINGS = 0x0005000A,
        CMP_ERROR_GET_DISPLAY_SETTINGS_TIMEOUT = 0x0005000B,
        CMP_ERROR_GET_VIEWPORT = 0x0005000C,
        CMP_ERROR_GET_VIEWPORT_TIMEOUT = 0x0005000D,
        CMP_ERROR_SET_VIEWPORT = 0x0005000E,
        CMP_ERROR_SET_ORIENTATION_SUPPORTED = 0x0005000F,
        CMP_ERROR_GET_ORIENTATION_SUPPORTED = 0x00050010,
        CMP_ERROR_GET_ORIENTATION_SUPPORTED_TIMEOUT = 0x00050011,
        CMP_ERROR_VIEWPORT_ORIGIN_LOCKED = 0x00050012,
        CMP_ERROR_VIEWPORT_LOCKED = 0x00050013,

        CMP_KEYBOARD_NO_ERROR = 0x00070000,
        CMP_ERROR_SHOWING_KEYBOARD = 0x00070001,
        CMP_ERROR_HIDING_KEYBOARD = 0x00070002,
        CMP_ERROR_GET_KEYBOARD_STATE = 0x00070003,
        CMP_ERROR_GET_KEYBOARD_STATE_TIMEOUT = 0x00070004,

        CMP_SMS_NO_ERROR = 0x00080000,
        CMP_ERROR_SEND_SMS = 0x00080001,

        CMP_PHONE_NO_ERROR = 0x00090000,
        CMP_ERROR_START_PHONE_CALL = 0x00090001,
        CMP_ERROR_INVALID_PHONE_NUMBER = 0x00090002,
        CMP_ERROR_PHONE_NUMBER_TOO_LONG = 0x00090003,

        /// <summary>
        /// Picker category 0x000A. Events start at 0x000C, leaving 0x000B unused.
        /// </summary>
        CMP_PICKER_NO_ERROR = 0x000A0000,
        CMP_ERROR_SHOW_PICKER_CONTROL = 0x000A0001,
        CMP_ERROR_HIDE_PICKER_CONTROL = 0x000A0002,
        CMP_ERROR_GET_PICKER_STATE = 0x000A0003,
        CMP_ERROR_GET_PICKER_STATE_TIMEOUT = 0x000A0004,
        CMP_ERROR_PICKER_TITLE_TOO_LONG = 0x000A0005,
        CMP_ERROR_PICKER_LIST_TOO_BIG = 0x000A0006,

        CMP_EVENT_NO_ERROR = 0x000C0000,
        CMP_ERROR_EVENT_UNKNOWN_EVENT_ID = 0x000C0001,
        CMP_ERROR_EVENT_HOOKING_FAILURE = 0x000C0002,

        /// <summary>
        /// Channel category 0x000D. The low word skips 4, so UNBIND_FAILED is 5 and BIND_TIMEOUT is
        /// 6.
        /// </summary>
        CMP_CHANNEL_NO_ERROR = 0x000D0000,
        CMP_ERROR_OPEN_CHANNEL = 0x000D0001,
        CMP_ERROR_BIND_FAILED = 0x000D0002,
        CMP_ERROR_NOT_BOUND = 0x000D0003,
        CMP_ERROR_UNBIND_FAILED = 0x000D0005,
        CMP_ERROR_BIND_TIMEOUT = 0x000D0006,

        CMP_NOTIFY_NO_ERROR = 0x000E0000,
        CMP_ERROR_NOTIFY_TEXT_TOO_LONG = 0x000E0001,
        CMP_ERROR_NOTIFY_USER = 0x000E0002,

        /// <summary>
        /// Session category 0x000F, with errors 1 to 6.
        /// </summary>
        CMP_SESSION_NO_ERROR = 0x000F0000,
        CMP_ERROR_NO_SESSION = 0x000F0001,
        CMP_ERROR_SESSION_ALREADY_OPEN = 0x000F0002,
        CMP_ERROR_CREATING_SESSION = 0x000F0003,
        CMP_ERROR_SESSION_OPTION_INVALID = 0x000F0004,
        CMP_ERROR_REGISTER_CMP_PROCESS = 0x000F0005,
        CMP_ERROR_UNREGISTER_CMP_PROCESS = 0x000F0006,

        /// <summary>
        /// Capabilities category 0x0010. Its low-word codes 1 to 8 cover lookup, type, size and
        /// overflow failures.
        /// </summary>
        CMP_CAPABILITIES_NO_ERROR = 0x00100000,
        CMP_ERROR_CAPABILITY_NOT_SUPPORTED = 0x00100001,
        CMP_ERROR_NO_CAPABILITIES = 0x00100002,
        CMP_ERROR_CAPABILITY_VALUE_NOT_FOUND = 0x00100003,
        CMP_ERROR_CAPABILITY_NOT_FOUND = 0x00100004,
        CMP_ERROR_CAPABILITY_TYPE_MISMATCH = 0x00100005,
        CMP_ERROR_CAPABILITY_SIZE_MISMATCH = 0x00100006,
        CMP_ERROR_CAPABILITY_INVALID_VALUE_TYPE = 0x00100007,
        CMP_ERROR_CAPABILITY_VALUE_OVERFLOW = 0x00100008,

        CMP_CONTROLS_NO_ERROR = 0x00110000,
        CMP_ERROR_ENABLE_OR_DISABLE_CONTROLS = 0x00110001,
        CMP_ERROR_GET_CONTROLS_FLAGS_TIMEOUT = 0x00110002,
        CMP_ERROR_GET_CONTROLS_FLAGS = 0x00110003,

/************ GVC *******************/
        CMP_GVCH_NO_ERROR = 0x00120000,
        /// <summary>
        /// Error codes in the 0x0012 category, with low words 1 to 0xA.
        /// </summary>
        CMP_ERROR_GVCH_IO_DATA_OUT_OF_BOUNDS = 0x00120001,
        CMP_ERROR_GVCH_IO_DATA_STRING_TOO_BIG = 0x00120002,
        CMP_ERROR_GVCH_IO_DATA_STRING_INVALID = 0x00120003,
        CMP_ERROR_GVCH_IO_DATA_DATA_TOO_BIG = 0x00120004,
        CMP_ERROR_GVCH_IO_DATA_HEADER_TOO_SMALL = 0x00120005,
        CMP_ERROR_GVCH_INVALID_STATE_FOR_CALL = 0x00120006,
        CMP_ERROR_GVCH_INVALID_VC_NAME = 0x00120007,
        CMP_ERROR_GVCH_NOT_CONNECTED_STATE = 0x00120008,
        CMP_ERROR_GVCH_INVALID_SESSION = 0x00120009,
        CMP_ERROR_GVCH_INVALID_VC_MGR = 0x0012000A,

        /// <summary>
        /// Category 0x0013 with two errors.
        /// </summary>
        CMP_VDO_NO_ERROR = 0x00130000,
        CMP_ERROR_VDO_CONTEXT_SET = 0x00130001,
        CMP_ERROR_VDO_CONTEXT_ACTIVATE = 0x00130002,

        /// <summary>
        /// Capture category 0x0014, with errors 1 to 7.
        /// </summary>
        CMP_CAPTURE_NO_ERROR = 0x00140000,
        CMP_ERROR_CAPTURE_PICTURE = 0x00140001,
        CMP_ERROR_CAPTURE_VIDEO = 0x00140002,
        CMP_ERROR_CAPTURE_AUDIO = 0x00140003,
        CMP_ERROR_CAPTURE_OPTIONS_TOO_LONG = 0x00140004,
        CMP_ERROR_CAPTURE_REMOVE = 0x00140005,
        CMP_ERROR_CAPTURE_CANCEL = 0x00140006,
        CMP_ERROR_AUDIO_RECORDING_DISABLED = 0x00140007,

        /// <summary>
        /// Category 0x0015 has no *_NO_ERROR base member, so its first named value is 0x00150001.
        /// </summary>
        CMP_ERROR_EMULATOR_SIMULATED_FAILURE = 0x00150001,
        CMP_ERROR_EMULATOR_PIPE_NOT_FOUND = 0x00150002,
        CMP_ERROR_EMULATOR_PIPE_BROKEN = 0x00150003,
        CMP_ERROR_EMULATOR_AUTO_LAUNCH = 0x00150004,
    };

    #endregion

    #endregion

}

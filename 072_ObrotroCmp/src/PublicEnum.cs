using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Identifies the device orientation.
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Orientation is not available.
        /// </summary>
        Unknown = 0,
        PortraitUp = 1,
        PortraitDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
    }

    #region Phone

    #region Keyboard states/autocapitalize/return key values

    /// <summary>
    /// Keyboard states.
    /// </summary>
    [Flags]
    public enum KeyboardStates
    {
        /// <summary>
        /// Bits can be combined; None means no state bit is set.
        /// </summary>
        None = 0,
        PhysicalKeyboardInUse = (1 << 0),
        OnScreenKeyboardVisible = (1 << 1),
        UseExtendedKeyboard = (1 << 2),
        InputBoundingRectDefined = (1 << 3),
        UseAutoCorrect = (1 << 4),
        UseAutoCapitalization = (1 << 5),
        UseNonDefaultReturnKeyText = (1 << 6),
    }

    /// <summary>
    /// Auto capitalization settings.
    /// </summary>
    public enum KeyboardAutoCapitalization
    {
        None,
        AutoCapitalizeWords,
        AutoCapitalizeSentences,
        AutoCapitalizeLetters
    }

    /// <summary>
    /// Content type values.
    /// </summary>
    public enum KeyboardType
    {
        Unknown,
        Physical,
        Standard,
        NumberPad,
        PhonePad,
        Url,
        Email,
        PhoneName,
        NumbersPunctuation,
        DecimalPoint
    }

    /// <summary>
    /// Pre-defined return key text.
    /// </summary>
    public enum KeyboardReturnKey
    {
        Unknown = 0,
        Default = 1,
        Go = 2,
        Google = 3,
        Join = 4,
        Next = 5,
        Route = 6,
        Search = 7,
        Send = 8,
        Done = 9
    }

    #endregion

    #region Device properties

    /// <summary>
    /// String prop ids.  Keep in sync with CMP_DeviceProp.
    /// </summary>
    public enum DeviceStringProperty
    {
        /// <summary>
        /// Numbering starts at 1 and must match the device property ids on the other side.
        /// </summary>
        Manufacturer = 1,
        Model,
        SerialNumber,
        Name,
        WifiMacAddress,
        BluetoothMacAddress
    }

    /// <summary>
    /// Bool prop ids.  Keep in sync with CMP_DeviceProp.
    /// </summary>
    public enum DeviceBoolProperty
    {
        /// <summary>
        /// Bool property ids start at 4097, that is 0x1001, keeping them apart from the string ids.
        /// </summary>
        Network3G = 4097,
        Network4G,
        Accelerometer,
        AudioOutput,
        Battery,
        Bluetooth,
        Camera,
        CameraBack,
        CameraFront,
        Compass,
        ComponentVideo,
        CompositeVideo,
        /// <summary>
        /// Pinned to 4110 although the preceding member already ends at 4109, so the value is
        /// stated explicitly to keep the ids fixed.
        /// </summary>
        Gps = 4110,
        Gyroscope,
        HdmiVideo,
        MicroSdCard,
        Microphone,
        Mms,
        Mouse,
        Multitouch,
        OrientationChanges,
        PhysicalKeyboard,
        LightSensor,
        Sim,
        Sms,
        TouchScreen,
        Trackball,
        Wifi,
        PhoneCalls
    }

    /// <summary>
    /// Possible values for device type.
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        Phone,
        Tablet,
        Laptop,
        PC,
        Mac
    }

    /// <summary>
    /// Possible values for device OS.
    /// </summary>
    public enum DeviceOS
    {
        Unknown,
        Android,
        iOs,
        Blackberry,
        WindowsMobile,
        WindowsPhone,
        WebOs,
        Qnx,
        Bada,
        Meego,
        Windows,
        OSX,
        Linux
    }

    #endregion

    #region Connection state

    /// <summary>
    /// Possible connection states.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Zero is Unknown, so a default-initialised value never reads as Connected.
        /// </summary>
        Unknown = 0,
        Disconnected = 1,
        Connected = 2
    }

    #endregion

    #region Notifications

    /// <summary>
    /// Bit flags indicating different types of notifications.
    /// </summary>
    [Flags]
    public enum NotificationTypes
    {
        /// <summary>
        /// Types may be combined, such as Light | Vibrate giving 3.
        /// </summary>
        None = 0,
        Light = (1 << 0),
        Vibrate = (1 << 1),
        Audio = (1 << 2),
        Text = (1 << 3),
    }
    #endregion

    #endregion
}

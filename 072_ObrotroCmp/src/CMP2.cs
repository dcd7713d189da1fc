using System;
using System.Runtime.InteropServices;


namespace Obrotro.Cmp
{
    #region Types/Enum/Structures
    /// <summary>
    /// Session options to use when connecting to VDA.
    /// </summary>
    public enum SessionOption
    {
        /// <summary>
        /// Unknown option. 
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Equivalent to CMP_SESSION_OPTION_IGNORE_FOREGROUND_CHECK.  
        /// </summary>
        IgnoreForegroundCheck = 1,
    }


    /// <summary>
    /// Thumbnail options for in-session data.
    /// </summary>
    public enum ThumbnailType
    {
        /// <summary>
        /// No thumbnail should be displayed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Default size thumbnail should be displayed. 
        /// </summary>
        Default = 1,

        /// <summary>
        /// Small size thumbnail should be displayed.
        /// </summary>
        Small = 2,

        /// <summary>
        /// Medium size thumbnail should be displayed.
        /// </summary>
        Medium = 3,

        /// <summary>
        /// Large size thumbnail should be displayed.
        /// </summary>
        Large = 4,

        /// <summary>
        /// Custom size thumbnail should be displayed.
        /// </summary>
        Custom = 5,
    }

    /// <summary>
    /// A protocol connection type used for connecting to VDA.
    /// </summary>
    public enum Protocol
    {
        /// <summary>
        /// Unable to determine connection type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Connection is being made directly to the console of a virtual machine. 
        /// </summary>
        Console = 1,

        /// <summary>
        /// Connection is being made through Microsoft RDP.  
        /// </summary>
        MicrosoftRdp = 2,

        /// <summary>
        /// Connection is being made through Obrotro HDX.
        /// </summary>
        ObrotroHdx = 3,

        /// <summary>
        /// Connection is being made through Obrotro HDX with CMP.
        /// </summary>
        ObrotroHdxWithCmp = 4,
    }


    /// <summary>
    /// Native structure of SYSTEMTIME struct, used for displaying succint representation of date and time.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct SYSTEMTIME
    {
        /// <summary>
        /// The current year. 
        /// </summary>
        public ushort wYear;

        /// <summary>
        /// The current month; January = 1.
        /// </summary>
        public ushort wMonth;

        /// <summary>
        /// The current day of the week where Sunday = 0.
        /// </summary>
        public ushort wDayOfWeek;

        /// <summary>
        /// The current day of the month.
        /// </summary>
        public ushort wDay;

        /// <summary>
        /// The current hour. 
        /// </summary>
        public ushort wHour;

        /// <summary>
        /// The current minute.
        /// </summary>
        public ushort wMinute;

        /// <summary>
        /// The current second.
        /// </summary>
        public ushort wSecond;

        /// <summary>
        /// The current millisecond. 
        /// </summary>
        public ushort wMilliseconds;
    }


    /// <summary>
    /// Orientation setting for application, matches SDK CMPTypes.h.
    /// </summary>
    [Flags]
    public enum SupportedOrientations
    {
        /// <summary>
        /// Equivalent to CMP_ORIENTATION_DEVICE_ONLY.
        /// </summary>
        None = 0,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_LANDSCAPELEFT.
        /// </summary>
        LandscapeLeft = 0x0001,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_LANDSCAPERIGHT.
        /// </summary>
        LandscapeRight = 0x0002,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_LANDSCAPE. 
        /// </summary>
        Landscape = 0x0003,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_PORTRAITUP.
        /// </summary>
        PortraitUp = 0x0004,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_PORTRAITDOWN.
        /// </summary>
        PortraitDown = 0x0008,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_PORTRAIT.
        /// </summary>
        Portrait = 0x000C,

        /// <summary>
        /// Equivalent to CMP_ORIENTATION_AUTOMATIC. 
        /// </summary>
        All = 0x000F
    }


    /// <summary>
    /// Enumeration of video encoding formats.
    /// </summary>
    public enum VideoEncoding
    {
        /// <summary>
        /// Default video encoding.
        /// </summary>
        Default = 0,

        /// <summary>
        /// MPEG-4 video encoding.
        /// </summary>
        Mpeg4 = 1,

        /// <summary>
        /// H.264 video encoding.
        /// </summary>
        H264 = 2,

        /// <summary>
        /// H.263 video encoding.
        /// </summary>
        H263 = 3,

        /// <summary>
        /// 3GPP video encoding.
        /// </summary>
        ThreeGPP = 4
    }


    /// <summary>
    /// Mode specifying how touch input should be interpreted.
    /// </summary>
    public enum TouchInputMode
    {
        /// <summary>
        /// Unknown touch input mode.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Mouse wheel scroll mode.
        /// </summary>
        MouseWheelScroll = 1,

        /// <summary>
        /// Raw mouse input mode.
        /// </summary>
        RawMouseInput = 2,

        /// <summary>
        /// Pan mode.
        /// </summary>
        Pan = 3
    }


    /// <summary>
    /// Native connect state class for Windows Terminal Services API.
    /// </summary>
    internal enum WTS_CONNECTSTATE_CLASS
    {
        /// <summary>
        /// Values are implicit ordinals, so the order must stay as is: WTSActive is 0,
        /// WTSDisconnected 4 and WTSInit 9. Inserting or reordering members would shift every later
        /// value.
        /// </summary>
        WTSActive,
        WTSConnected,
        WTSConnectQuery,
        WTSShadow,
        WTSDisconnected,
        WTSIdle,
        WTSListen,
        WTSReset,
        WTSDown,
        WTSInit
    }


    /// <summary>
    /// Native client protocol type for Windows Terminal Services API.
    /// </summary>
    internal enum WTSClientProtocolType : ushort
    {
        /// <summary>
        /// The ushort base matches the two-byte value returned for the client protocol type query,
        /// so the result can be read straight into this enum.
        /// </summary>
        Console = 0,
        /// <summary>
        /// A value of 1 is reported for ICA-style connections, not only for the legacy client.
        /// </summary>
        LegacyIca = 1,
        Rdp = 2
    }


    /// <summary>
    /// Native info class for Windows Terminal Services API.
    /// </summary>
    internal enum WTS_INFO_CLASS
    {
        /// <summary>
        /// Values are implicit ordinals starting at 0 and are passed as the info class selector.
        /// The order must not change: WTSConnectState is 8 and WTSClientProtocolType is 16.
        /// </summary>
        WTSInitialProgram,
        WTSApplicationName,
        WTSWorkingDirectory,
        WTSOEMId,
        WTSSessionId,
        WTSUserName,
        WTSWinStationName,
        WTSDomainName,
        /// <summary>
        /// The result for this class is read as a WTS_CONNECTSTATE_CLASS value.
        /// </summary>
        WTSConnectState,
        WTSClientBuildNumber,
        WTSClientName,
        WTSClientDirectory,
        WTSClientProductId,
        WTSClientHardwareId,
        WTSClientAddress,
        WTSClientDisplay,
        /// <summary>
        /// The result for this class is read as a WTSClientProtocolType, which is two bytes wide.
        /// </summary>
        WTSClientProtocolType,
        WTSIdleTime,
        WTSLogonTime,
        WTSIncomingBytes,
        WTSOutgoingBytes,
        WTSIncomingFrames,
        WTSOutgoingFrames,
        /// <summary>
        /// The last two classes return structures rather than a single scalar or string.
        /// </summary>
        WTSClientInfo,
        WTSSessionInfo
    }

    #endregion

}

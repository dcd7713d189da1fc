/*
 * Defines value sets for application and account settings, such as protocols, color depths, CPU
 * priority, encryption, window size and application kind. Two of them are bit flags; the rest hold
 * one value.
 */
using System;

namespace Obrotro.XenApp.Core
{
    #region ENUMERATIONS

    public enum AppConnection
    {
        Unknown = 0,
        Anonymous = 1,
        Explicit = 2,
    }

    /// <summary>
    /// Each member is a separate bit, so values combine with |: DesktopIca | InstalledIca gives
    /// 0x6, and None (0) means no protocol.
    /// </summary>
    [Flags]
    public enum AppProtocolTypes
    {
        None = 0,
        Content = 0x00000001,
        DesktopIca = 0x00000002,
        InstalledIca = 0x00000004,
        IMIca = 0x00000008,
        StreamedIca = 0x00000010,
        StreamedToDesktop = 0x00000020,
        RMApp = 0x00000040,
        RdbDesktop = 0x00000080,
    }

    public enum AppStatus
    {
        Unknown = 0,
        Enabled = 1,
        Disabled = 2,
    }

    [Flags]
    public enum ColorDepths
    {
        None = 0,
        Colors16 = 1,
        Colors256 = 2,
        HighColor = 4,
        TrueColor = 8,
        Colors32Bit = 16
    }

    /// <summary>
    /// No explicit values are given, so High is 0 and Low is 4, and a smaller number means a higher
    /// priority.
    /// </summary>
    public enum CpuPriority
    {
        High,
        AboveNormal,
        Normal,
        BelowNormal,
        Low
    }

    public enum EncryptionLevel
    {
        /// <summary>
        /// Unknown is -1, outside the 0–4 range of the real levels, so default(EncryptionLevel) is
        /// Encryption_Basic, not Unknown.
        /// </summary>
        Encryption_Unknown = -1,
        Encryption_Basic = 0,
        Encryption_Logon = 1,
        Encryption_40Bit = 2,
        Encryption_56Bit = 3,
        Encryption_128Bit = 4
    }

    public enum MFAccountAuthorityType
    {
        MFAccountAuthorityUnknown,
        MFAccountAuthorityNTDomain,
        MFAccountAuthorityNDS,
        MFAccountAuthorityADS
    }

    public enum MetaFrameAccountType
    {
        MFAccountTypeUnknown,
        MFAccountLocalUser,
        MFAccountDomainUser,
        MFAccountLocalGroup,
        MFAccountGlobalGroup,
        MFAccountUniversalGroup,
        MFAccountDomainLocalGroup,
        MFAccountFolder
    }

    public enum WindowSize
    {
        Std640x480,
        Std800x600,
        Std1024x768,
        Std1280x1024,
        Std1600x1200,
        Custom,
        Percent,
        FullScreen
    }

    /// <summary>
    /// This is not a flags enum: the combined "Or" kinds are their own values, 6 and 7, not bitwise
    /// unions of other members.
    /// </summary>
    public enum XAppType
    {
        Unknown = 0,
        ServerInstalled = 1,
        ServerDesktop = 2,
        Content = 3,
        StreamedToServer = 4,
        StreamedToClient = 5,
        StreamedToClientOrInstalled = 6,
        StreamedToClientOrStreamedToServer = 7
    }

    #endregion
}
#pragma warning restore 0419,1574,1584,1591

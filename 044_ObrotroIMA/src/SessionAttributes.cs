/*
 * Gives named 64-bit keys for session attributes. The enum is declared outside the Obrotro.IMA
 * namespace, although it imports that namespace.
 */
using Obrotro.IMA;

public enum SessionAttributes : long
{
    /// <summary>
    /// Most keys share the high part 0x707 and differ only in the low 16 bits. For example,
    /// 0x7070015 equals 0x707 × 65536 + 0x15.
    /// </summary>
    AccessSessionGuid = 0x7070015L,
    AllowReconnect = 0x707002dL,
    Anon = 0x7070016L,
    AppState = 0x707002cL,
    AppUid = 0x7070019L,
    /// <summary>
    /// AttributeCount (25) and Bitshift are plain numbers rather than keys. Bitshift is 65536, that
    /// is 1 shifted left by 16, the factor that separates the high and low parts of each key.
    /// </summary>
    AttributeCount = 0x19L,
    AudioQuality = 0x7070025L,
    AuthenticationType = 0x707000dL,
    Bitshift = 65536L,
    ClientName = 0x7070004L,
    ClientPrinterPortMapping = 0x7070029L,
    ClientPrinterSpooling = 0x707002aL,
    ClientResolution = 0x7070022L,
    ClientType = 0x7070012L,
    ColorDepth = 0x7070023L,
    ComPortMapping = 0x7070028L,
    ConnectTime = 0x707000fL,
    DeviceId = 0x707000eL,
    DisconnectTime = 0x7070010L,
    DomainName = 0x7070009L,
    EncryptionLevel = 0x7070024L,
    FullyQuallifiedCredentials = 0x707000bL,
    HostID = 0x7070007L,
    InitialBrowserName = 0x7070014L,
    IsPublishedDesktop = 0x707002fL,
    LaunchedBrowserName = 0x7070013L,
    LogonTime = 0x7070011L,
    MaxColorDepth = 0x707002eL,
    PassthroughMode = 0x7070018L,
    ProtocolType = 0x7070020L,
    /// <summary>
    /// RecordName and ServerName use the high part 0x2d instead of 0x707, so their low parts 1 and
    /// 2 do not clash with SessionGuid and SessionID.
    /// </summary>
    RecordName = 0x2d0001L,
    SeamlessFlags = 0x707002bL,
    ServerName = 0x2d0002L,
    ServerType = 0x7070006L,
    SessionGuid = 0x7070001L,
    SessionID = 0x7070002L,
    SessionName = 0x7070003L,
    SessionSharingKey = 0x7070021L,
    SessionState = 0x7070005L,
    SpecialFolderRedirection = 0x7070026L,
    UserName = 0x7070008L,
    UserSid = 0x707000aL,
    UserSpecifiedCredentials = 0x707000cL,
    VirtualComPortEmulation = 0x7070027L
}

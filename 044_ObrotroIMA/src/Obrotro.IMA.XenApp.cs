/*
 * Defines data carriers for server, address-range, hotfix, session and printer records, plus code
 * that turns printer settings into a DEVMODE-style byte layout and back. Most classes only hold
 * public properties on top of ImaCustomData. ImaDevMode and ImaPrinterConnection implement
 * ICustomMarshalledType by hand. ImaDevMode reads only the values flagged in its Options word, and
 * PrinterDevMode can be built from an ImaDevMode. ImaPrinterConnection carries a PrinterDevMode
 * whose Buffer it builds or patches just before writing it. PrinterDevMode keeps one static 34-row
 * layout table, walks it to find each field's byte offset, and reads or writes little-endian
 * words, dwords and UTF-16 strings there.
 */
using System;
using System.Text;
using Obrotro.IMA;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Obrotro.IMA
{
    /// <summary>
    /// Holds one server's data as public properties only and adds no behaviour to ImaCustomData.
    /// Several areas come as a UseFarm* flag followed by that area's own flags or values, such as
    /// UseFarmAcrSetting before EnableAcr and LogAcrAttempts. No code here makes one depend on the
    /// other.
    /// </summary>
    public class CpsServerData2 : ImaCustomData
    {
        public string ServerName { get; set; }
        public ulong ServerUid { get; set; }
        public ulong ServerFolderUid { get; set; }
        public string Product { get; set; }
        public string CpsVersion { get; set; }
        public string WinNTServicePack { get; set; }
        public string CpsWinServicePack { get; set; }
        public string CpsEdition { get; set; }
        public string ZoneName { get; set; }
        public byte ZoneRanking { get; set; }
        public long CpsBuild { get; set; }
        public UInt32 CpsInstallDate { get; set; }
        public UInt32 WinNTVerMajor { get; set; }
        public UInt32 WinNTVerMinor { get; set; }
        public UInt32 WinNTBuild { get; set; }
        public UInt32 PlatformId { get; set; }
        public UInt16 ProcessorArchitecture { get; set; }
        /// <summary>
        /// An array, so a server can list several TCP addresses. Like the string properties, it is
        /// null until something assigns it.
        /// </summary>
        public string[] TcpAddress { get; set; }
        public UInt32 IcaPort { get; set; }
        public bool EnableLogOn { get; set; }
        public bool UseFarmAcrSetting { get; set; }
        public bool EnableAcr { get; set; }
        public bool LogAcrAttempts { get; set; }
        public bool UseFarmIcaDisplaySettings { get; set; }
        public bool AlternateCachingMethod { get; set; }
        public bool NoRedundantGraphics { get; set; }
        public long IcaVideoBufferSize { get; set; }
        public bool DegradationBias { get; set; }
        public bool NotifyDegradation { get; set; }
        public bool UseFarmIcaKeepAliveSetting { get; set; }
        public bool EnableIcaKeepAlive { get; set; }
        public long IcaKeepAliveTimeout { get; set; }
        public bool ViewLSAllowed { get; set; }
        public bool UseFarmLicenseServerSetting { get; set; }
        public string LicenseServerName { get; set; }
        public ulong LicenseServerPort { get; set; }
        public bool UseFarmCpuManagementSetting { get; set; }
        public bool EnableCpuManagement { get; set; }
        public bool UseFarmMemOptSetting { get; set; }
        public bool EnableMemOpt { get; set; }
        public byte CpuManagementLevel { get; set; }
        public bool UseFarmRemoteConsoleConnectionsSetting { get; set; }
        public bool EnableRemoteConsoleConnections { get; set; }
        public bool UseFarmContentRedirectionSetting { get; set; }
        public bool EnableContentRedirection { get; set; }
        public bool ViewSnmpAllowed { get; set; }
        public bool UseFarmSnmpSetting { get; set; }
        public bool EnableSnmpLogOnTrap { get; set; }
        public bool EnableSnmpLogOffTrap { get; set; }
        public bool EnableSnmpDiscTrap { get; set; }
        public bool EnableSnmpThresholdReachedTrap { get; set; }
        public UInt32 SnmpSessionThreshold { get; set; }
        public bool UseFarmSsbaSetting { get; set; }
        public bool EnableBrowserAcceleration { get; set; }
        public bool BACompressJpeg { get; set; }
        public byte BACompressionLevel { get; set; }
        public bool BAAdaptiveCompression { get; set; }
        public bool UseFarmSsfaSetting { get; set; }
        public bool EnableFlashAcceleration { get; set; }
        public byte FAOptimizationLevel { get; set; }
        public bool UseFarmSsmaSetting { get; set; }
        public bool EnableMultimediaAcceleration { get; set; }
        public UInt32 MABufferSize { get; set; }
        public bool MAUseDefaultBufferSize { get; set; }
        public bool TrustXmlRequests { get; set; }
        public UInt32 RadeServicePack { get; set; }
        public string RadeProductVersion { get; set; }
        public bool IsShadowingConsoleAllowed { get; set; }
        public string InstallLocation { get; set; }
        public byte LogonControlMode { get; set; }
        public byte PcmMode { get; set; }
        public bool ViewOtherSettingsAllowed { get; set; }
        public UInt32 Result { get; set; }

    }
    
 }
namespace Obrotro.IMA
{
    /// <summary>
    /// Pairs one server uid with a count. Both range classes below hold arrays of these in Servers.
    /// </summary>
    public class ImaVipCount : ImaCustomData
    {
        public ulong ServerUid { get; set; }
        public UInt32 Count { get; set; }
    }

    /// <summary>
    /// Has the same Start, End, Mask and Servers as ImaVipRange but no Uid of its own.
    /// </summary>
    public class ImaVipRangeAdd : ImaCustomData
    {
        public UInt32 Start { get; set; }
        public UInt32 End { get; set; }
        public UInt32 Mask { get; set; }
        public ImaVipCount[] Servers { get; set; }
    }

    public class ImaVipRange : ImaCustomData
    {
        /// <summary>
        /// Uid identifies the range record itself and is separate from the server uids inside
        /// Servers.
        /// </summary>
        public ulong Uid { get; set; }
        public UInt32 Start { get; set; }
        public UInt32 End { get; set; }
        public UInt32 Mask { get; set; }
        public ImaVipCount[] Servers { get; set; }
    }
}
namespace Obrotro.IMA
{

    /// <summary>
    /// One hotfix record. ImaServerProperty4.HotFixes holds an array of these.
    /// </summary>
    public class ImaHotFix : ImaCustomData
    {
        public string Name { get; set; }
        public string InstalledBy { get; set; }
        public UInt64 InstalledOn { get; set; }
        public UInt32 Valid { get; set; }
    }

    /// <summary>
    /// Repeats the four ImaHotFix properties and adds package, product and file-list data. It does
    /// not derive from ImaHotFix, so code written for one type does not accept the other.
    /// </summary>
    public class ImaMsi30HotFix : ImaCustomData
    {
        public string Name { get; set; }
        public string InstalledBy { get; set; }
        public UInt64 InstalledOn { get; set; }
        public UInt32 Valid { get; set; }
        public string HotfixLocalPackage { get; set; }
        public string PathCode { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductSPLevel { get; set; }
        public string ProductCode { get; set; }
        public string ProductLanguage { get; set; }
        public string InstallDate { get; set; }
        public string HotfixSequence { get; set; }
        public string MoreInfo { get; set; }
        public string CreationTimeUtc { get; set; }
        public string Classification { get; set; }
        /// <summary>
        /// UIReplacesCount and Replaces are independent properties, and nothing here keeps the
        /// count equal to Replaces.Length. Code that fills one must set the other itself.
        /// </summary>
        public UInt32 UIReplacesCount { get; set; }
        public string[] Replaces { get; set; }
        /// <summary>
        /// The same rule applies to UIFileCount and HotfixFileList: neither is derived from the
        /// other.
        /// </summary>
        public UInt32 UIFileCount { get; set; }
        public string[] HotfixFileList { get; set; }
        public string PatchState { get; set; }
    }


    /// <summary>
    /// Holds the same five product fields that ImaMsi30HotFix also carries.
    /// </summary>
    public class ImaMsi30Product : ImaCustomData
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductSPLevel { get; set; }
        public string ProductCode { get; set; }
        public string ProductLanguage { get; set; }
    }

    
    /// <summary>
    /// Describes one server's OS, processor, memory, product and address data. Counts and arrays
    /// for hotfixes and products sit side by side.
    /// </summary>
    public class ImaServerProperty4 : ImaCustomData
    {
        public byte TypeId { get; set; }
        public string ComputerName { get; set; }
        public UInt32 OSMajorVersion { get; set; }
        public UInt32 OSMinorVersion { get; set; }
        public UInt32 OSBuildNumber { get; set; }
        public UInt32 PlatformId { get; set; }
        public string CsdVersion { get; set; }
        public UInt16 ProcessorArchitecture { get; set; }
        public UInt16 ProcessorLevel { get; set; }
        public UInt16 ProcessorRevision { get; set; }
        public UInt32 NumberOfProcessors { get; set; }
        public UInt32 PageSize { get; set; }
        public UInt32 MemoryLoad { get; set; }
        public UInt64 PhysycalMemoryTotal { get; set; }
        public UInt64 PhysycalMemoryAvail { get; set; }
        public UInt64 PageFileMemoryTotal { get; set; }
        public UInt64 PageFileMemoryAvail { get; set; }
        public UInt64 VirtualMemoryTotal { get; set; }
        public UInt64 VirtualMemoryAvail { get; set; }
        public int InstallationDate { get; set; }
        public byte LogOnsEnabled { get; set; }
        /// <summary>
        /// NumHotFix, NumMsi30HotFix and NumMsi30Products are stored apart from their arrays. No
        /// code here checks them against the array lengths, so a producer must keep each pair
        /// consistent.
        /// </summary>
        public UInt32 NumHotFix { get; set; }
        public ImaHotFix[] HotFixes { get; set; }
        public UInt32 ProductMajorVersion { get; set; }
        public UInt32 ProductMinorVersion { get; set; }
        public UInt32 ProductBuild { get; set; }
        public UInt32 InternalProductMajorVersion { get; set; }
        public UInt32 InternalProductMinorVersion { get; set; }
        public UInt32 InternalProductVersionNumber { get; set; }
        public string ProductSPVersion { get; set; }
        public string OemId { get; set; }
        public string OemName { get; set; }
        public string ProductName { get; set; }
        public string[] TcpAddress { get; set; }
        public string[] IpxAddres { get; set; }
        public string NetBiosAddress { get; set; }
        public byte ConsoleCanBeShadowed { get; set; }
        public UInt32 IcaPortNumber { get; set; }
        public UInt32 NumMsi30HotFix { get; set; }
        public ImaMsi30HotFix[] Msi30HotFixes { get; set; }
        public UInt32 NumMsi30Products { get; set; }
        public ImaMsi30Product[] Msi30Products { get; set; }
        public string[] ServerNames { get; set; }
        public byte LogonControlMode { get; set; }
        public byte PcmMode { get; set; }
    }
}
namespace Obrotro.IMA
{
    /// <summary>
    /// Combines an application name with a host id and a session id.
    /// </summary>
    public class MFSessionInfo : ImaCustomData
    {
        public String AppName { get; set; }
        public UInt32 HostId { get; set; }
        public UInt32 SessionId { get; set; }
    }
}
namespace Obrotro.IMA
{
    /// <summary>
    /// Printer bandwidth limit (new version)
    /// </summary>
    public class PrinterBandwidth : ImaCustomData
    {
        /// <summary>
        /// Same ServerUid and Bandwidth as ImaNetworkDcpsPrint below, without its Result.
        /// </summary>
        public ulong ServerUid { get; set; }
        public UInt32 Bandwidth { get; set; }       
    }
    /// <summary>
    /// Printer bandwidth limit
    /// </summary>
    public class ImaNetworkDcpsPrint : ImaCustomData
    {
        public ulong ServerUid { get; set; }
        public UInt32 Bandwidth { get; set; }
        public UInt32 Result { get; set; }
    }
}
namespace Obrotro.IMA
{
    /// <summary>
    /// Printer connection from IMA
    /// </summary>
    public class ImaPrinterConnection : ICustomMarshalledType
    {
        /// <summary>
        /// Only UnMarshal fills the four uids and four names. Marshal sends back just ConnectionUid
        /// and the settings part.
        /// </summary>
        public UInt64 ConnectionUid { get; set; }
        public UInt64 PrinterUid { get; set; }
        public UInt64 DriverUid { get; set; }
        public UInt64 ServerUid { get; set; }

        public string PrinterName { get; set; }
        public string ServerName { get; set; }
        public string DriverName { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// HasSettings decides, in both directions, whether ApplySettings and the DevMode bytes
        /// follow on the wire.
        /// </summary>
        public bool HasSettings { get; set; }
        public bool ApplySettings { get; set; }

        /// <summary>
        /// Must be non-null whenever HasSettings is true, because Marshal dereferences it.
        /// UnMarshal assigns a new instance only when settings are present and otherwise leaves the
        /// current value.
        /// </summary>
        public PrinterDevMode DevMode { get; set; }

        #region ICustomMarshalledType Members

        /// <summary>
        /// Writes ConnectionUid and the HasSettings flag. Only when that flag is set does it also
        /// write ApplySettings and the DevMode bytes. PrinterUid, DriverUid, ServerUid and the four
        /// names are not written.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.Write(ConnectionUid);
            writer.Write(HasSettings);
            if(HasSettings)
            {
                writer.Write(ApplySettings);
                // A missing or empty Buffer gets a fresh 220-byte layout built from the DevMode
                // properties. An existing one is patched instead, so bytes this code does not
                // touch, including any driver bytes after the public part, survive.
                if (DevMode.Buffer == null || DevMode.Buffer.Length == 0)
                {
                    DevMode.CreateByteArray();
                }
                else
                {
                    DevMode.UpdateByteArray();
                }
                // Writes the Buffer as refreshed just above, so property changes made since the
                // last build reach the wire.
                writer.Write(DevMode.Buffer);
            }
        }

        /// <summary>
        /// Reads in a fixed order that must match the sender: four ulong uids, four strings, the
        /// HasSettings flag, then ApplySettings and a byte array only if that flag is true.
        /// </summary>
        public void UnMarshal(MessageReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            ConnectionUid = reader.ReadULong();
            PrinterUid = reader.ReadULong();
            DriverUid = reader.ReadULong();
            ServerUid = reader.ReadULong();

            PrinterName = reader.ReadString();
            ServerName = reader.ReadString();
            DriverName = reader.ReadString();
            Location = reader.ReadString();

            HasSettings = reader.ReadBool();
            if (HasSettings)
            {
                ApplySettings = reader.ReadBool();
                // The received array becomes the new DevMode's Buffer. Only fields whose dmFields
                // bits are set are decoded into properties; the rest keep PrinterDevMode's
                // constructor defaults.
                byte[] buf = reader.ReadByteArray();
                DevMode = new PrinterDevMode();
                DevMode.FromByteArray(buf);
            }
        }

        #endregion
    }
}
namespace Obrotro.IMA
{

    /// <summary>
    /// Create printer connection
    /// </summary>
    public class ImaPrinterConnectionCreate : ImaCustomData
    {
        /// <summary>
        /// Unlike ImaPrinterConnection, this carries the settings as a raw Buffer byte array rather
        /// than a PrinterDevMode.
        /// </summary>
        public String PrinterName { get; set; }
        public String ServerName { get; set; }
        public String DriverName { get; set; }
        public String Location { get; set; }
        public bool HasSettings { get; set; }
        public bool ApplySettings { get; set; }
        public byte[] Buffer { get; set; }
    }

            /// <summary>
    /// Add printer connection
    /// </summary>
    public class ImaPrinterConnectionResult : ImaCustomData
    {
        /// <summary>
        /// The same four uids that ImaPrinterConnection.UnMarshal reads, without names or settings.
        /// </summary>
        public UInt64 ConnectionUid { get; set; }
        public UInt64 PrinterUid { get; set; }
        public UInt64 DriverUid { get; set; }
        public UInt64 ServerUid { get; set; }
    }

    
}
namespace Obrotro.IMA
{

    #region printer related structures in IMA
    /// <summary>
    /// Farm printer structure from IMA
    /// </summary>
    public class ImaFarmPrinter : ImaCustomData
    {
        /// <summary>
        /// Its DevMode is an ImaDevMode, which can only be read. PrinterDevMode has a constructor
        /// that turns one into a byte layout.
        /// </summary>
        public UInt64 PrinterUid { get; set; }
        public UInt64 DriverUid { get; set; }
        public UInt64 ServerUid { get; set; }

        public string PrinterName { get; set; }
        public string DriverName { get; set; }
        public string ServerName { get; set; }
        public string Location { get; set; }

        public byte DriverOS { get; set; }
        public byte Options { get; set; }
        public ImaDevMode DevMode { get; set; }
    }

    /// <summary>
    /// Farm driver info from IMA
    /// </summary>
    public class ImaDriverInfo : ImaCustomData
    {
        public UInt64 DriverUid { get; set; }
        public String DriverName { get; set; }
        public byte DriverOS { get; set; }

    }

    /// <summary>
    /// Auto replicated driver structure
    /// </summary>
    public class AutoReplicatedDriver : ImaCustomData
    {
        public UInt64 DriverUid { get; set; }
        public UInt64 DriverName { get; set; }
        public UInt64 ServerUid { get; set; }
        public bool Overwrite { get; set; }
    }

    #endregion
    #region printer related structures for common name space

    /// <summary>
    /// Client ptinter info, used in client user session printers management
    /// </summary>
    public class ClientPrinterInfo : ImaCustomData
    {
        /// <summary>
        /// Uid and Status carry the ReadOnly attribute; the other four properties do not.
        /// </summary>
        [ReadOnly]
        public UInt64 Uid { get; set; }
        public string ClientName { get; set; }
        public string PrinterName { get; set; }
        public string DriverName { get; set; }
        public string PortName { get; set; }
        [ReadOnly]
        public UInt32 Status { get; set; }
    }

    /// <summary>
    /// Driver security info
    /// </summary>
    public class ImaDriverSecurityInfo : ImaCustomData
    {
        public UInt64 SecurityUid { get; set; }
        public String DriverName { get; set; }
        public bool Allowed { get; set; }
        public byte Platform { get; set; }
    }

    /// <summary>
    /// Driver name
    /// </summary>
    public class ImaDriverName : ImaCustomData
    {
        public String DriverName { get; set; }
    }

    /// <summary>
    /// Printer mapping info
    /// </summary>
    public class PrinterMappingInfo : ImaCustomData
    {
        public UInt64 MappingUid { get; set; }
        public String ClientPrinterName { get; set; }
        public String ServerPrinterName { get; set; }
        public byte Platform { get; set; }
    }

    /// <summary>
    /// Printer mapping to be created
    /// </summary>
    public class PrinterMappingCreate : ImaCustomData
    {
        /// <summary>
        /// Same three fields as PrinterMappingInfo, minus MappingUid.
        /// </summary>
        public String ClientPrinterName { get; set; }
        public String ServerPrinterName { get; set; }
        public byte Platform { get; set; }
    }

    /// <summary>
    /// Network Print Server
    /// </summary>
    public class NetworkPrintServer : ImaCustomData
    {
        public UInt64 ServerUid { get; set; }
        public String ServerName { get; set; }
        public UInt64 LastUpdated { get; set; }
    }

    /// <summary>
    /// Network printer
    /// </summary>
    public class NetworkPrinterEnumInfo : ImaCustomData
    {
        public string PrinterName { get; set; }
        public byte PrinterType { get; set; }
        public string DriverName { get; set; }
        public string Location { get; set; }
    }

    #endregion
}

namespace Obrotro.IMA
{
    /// <summary>
    /// DEVMODE structure representation
    /// </summary>
    public class ImaDevMode : ICustomMarshalledType
    {
        /// <summary>
        /// Bit masks tested against Options in UnMarshal; each set bit means the matching value
        /// follows in the stream. PrinterDevMode defines the same numbers, partly under other
        /// names, for its dmFields word.
        /// </summary>
        private const Int32 DMOrientation = 1;
        private const Int32 DMPaperSize = 2;
        private const Int32 DMPaperLength = 4;
        private const Int32 DMPaperWidth = 8;
        private const Int32 DMCopies = 256;
        private const Int32 DMPrintQuality = 1024;
        private const Int32 DMCollate = 32768;
        private const Int32 DMFormName = 65536;

        /// <summary>
        /// Options is read first and decides which of the following properties are read. Properties
        /// whose bit is clear stay 0, and the PrinterDevMode conversion treats 0 as unset.
        /// </summary>
        public Int32 Options { get; set; }
        public Int16 Orientation { get; set; }
        public Int16 PaperSize { get; set; }
        public Int16 PaperLength { get; set; }
        public Int16 PaperWidth { get; set; }
        public Int16 Copies { get; set; }
        public Int16 PrintQuality { get; set; }
        public Int16 Collate { get; set; }
        public String FormName { get; set; }

        #region ICustomMarshalledType Members

        /// <summary>
        /// Only the reading direction exists; marshalling this type always throws
        /// NotSupportedException.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads Options, then one short for each set bit in ascending bit order, then FormName as
        /// a string if bit 65536 is set. For example, Options 0x103 (bits 1, 2 and 256) reads
        /// exactly three shorts: Orientation, PaperSize, Copies. The sender must use this same
        /// order.
        /// </summary>
        public void UnMarshal(MessageReader reader)
        {
            Options = reader.ReadInt();
            if ((Options & DMOrientation) == DMOrientation)
            {
                Orientation = reader.ReadShort();
            }
            if ((Options & DMPaperSize) == DMPaperSize)
            {
                PaperSize = reader.ReadShort();
            }
            if ((Options & DMPaperLength) == DMPaperLength)
            {
                PaperLength = reader.ReadShort();
            }
            if ((Options & DMPaperWidth) == DMPaperWidth)
            {
                PaperWidth = reader.ReadShort();
            }
            if ((Options & DMCopies) == DMCopies)
            {
                Copies = reader.ReadShort();
            }
            if ((Options & DMPrintQuality) == DMPrintQuality)
            {
                PrintQuality = reader.ReadShort();
            }
            if ((Options & DMCollate) == DMCollate)
            {
                Collate = reader.ReadShort();
            }
            if ((Options & DMFormName) == DMFormName)
            {
                FormName = reader.ReadString();
            }
        }

        #endregion
    }

    /// <summary>
    /// DEVMODE structure will be defined as array type, which makes marshalling easier
    /// 
    /// DEVMODE structure:
    /// 
    /// CCHDEVICENAME = 32 = 'c'+'32';
    /// CCHFORMNAME = 32 = 'c'+'32';
    /// 
    /// structure (
    ///  DeviceName          [CCHDEVICENAME],! array of 32 w
    ///  SpecVersion         WORD,           ! w
    ///  DriverVersion       WORD,           ! w
    ///  Size                WORD,           ! w
    ///  DriverExtra         WORD,           ! w
    ///  Fields              DWORD,          ! d
    ///  Orientation         SHORT,          ! w
    ///  PaperSize           SHORT,          ! w
    ///  PaperLength         SHORT,          ! w
    ///  PaperWidth          SHORT,          ! w
    ///  Scale               SHORT,          ! w
    ///  Copies              SHORT,          ! w
    ///  DefaultSource       SHORT,          ! w
    ///  PrintQuality        SHORT,          ! w
    ///  Color               SHORT,          ! w
    ///  Duplex              SHORT,          ! w
    ///  YResolution         SHORT,          ! w
    ///  TTOption            SHORT,          ! w
    ///  Collate             SHORT,          ! w
    ///  FormName            [CCHFORMNAME],  ! array of 32 w
    ///  LogPixels           WORD,           ! w
    ///  BitsPerPel          DWORD,          ! d
    ///  PelsWidth           DWORD,          ! d
    ///  PelsHeight          DWORD,          ! d
    ///  Nup                 DWORD,          ! d
    ///  DisplayFrequency    DWORD,          ! d
    ///  ICMMethod           DWORD,          ! d
    ///  ICMIntent           DWORD,          ! d
    ///  MediaType           DWORD,          ! d
    ///  DitherType          DWORD,          ! d
    ///  Reserved1           DWORD,          ! d
    ///  Reserved2           DWORD,          ! d
    ///  PanningWidth        DWORD,          ! d
    ///  PanningHeight       DWORD)          ! d
    /// </summary>
    public class PrinterDevMode
    {
        #region Constants
        // Predefined values
        // DEVMODE SpecVersion
        public const Int16 DMSpecVersion = 0x400 + 1;

        // DEVMODE Orientation
        public const Int16 DMOrientPortrait = 1;
        public const Int16 DMOrientLandscape = 2;

        // Check for fields
        public const Int32 DOrientation = 1;
        /// <summary>
        /// Field bits for dmFields. CreateByteArray and UpdateByteArray always set orientation,
        /// paper size, copies, print quality and collate (1|2|256|1024|32768). They add the length
        /// and width bits (4|8) only when PaperSize is 0.
        /// </summary>
        public const Int32 DPaperSize = 2;
        public const Int32 DMPaperLength = 4;
        public const Int32 DMPaperWidth = 8;
        public const Int32 DMCopies = 256;
        public const Int32 DPrintQuality = 1024;
        public const Int32 DCollate = 32768;
        public const Int32 DFormName = 65536;

        // Paper sizes
        public const Int16 DMPaperLetter = 1;
        /// <summary>
        /// None of these sizes is 0. PaperSize 0 is the value that makes the byte builders also
        /// write PaperLength and PaperWidth.
        /// </summary>
        public const Int16 DMPaperLetterSmall = 2;          // same as Letter but in small paper feeder
        public const Int16 DMPaperLegal = 5;
        public const Int16 DMPaperExecutive = 7;
        public const Int16 DMPaperA4 = 9;
        public const Int16 DMPaperA4Small = 10;             // same as A4 but in small paper feeder
        public const Int16 DMPaperNote = 18;
        public const Int16 DMPaperEnv10 = 20;               // Business Envelope 4.1*9.5 inches
        public const Int16 DMPaperEnvDL = 27;
        public const Int16 DMPaperEnvC5 = 28;
        public const Int16 DMPaperEnvB5 = 34;
        public const Int16 DMPaperEnvMonarch = 37;          // Monarch business envelope 3.875*7.5 inches

        // Collate values
        public const Int16 DMCollateFalse = 0;
        public const Int16 DMCollateTrue = 1;

        // PrintQuality values
        public const Int16 DMResDraft = -1;
        /// <summary>
        /// PrintQuality values are negative. Stored as a 16-bit word, -4 becomes 0xFFFC; getDMvar
        /// reads that back as 65532, and FromByteArray's cast to short turns it into -4 again.
        /// </summary>
        public const Int16 DMResLow = -2;
        public const Int16 DMResMedium = -3;
        public const Int16 DMResHigh = -4;



        #endregion

        /// <summary>
        /// Byte length of the layout: two 64-byte c32 strings, 18 words and 14 dwords, 220 in
        /// total. It has no initializer and is set as a side effect of CreateDevmodeStruct, which
        /// runs from devModeStruct's initializer. An initializer on this field placed after
        /// devModeStruct would run later and reset it to 0.
        /// </summary>
        private static int devModeStructSize;
        /// <summary>
        /// Builds the 34-row layout table. Column 0 is the type code ("c32" for 32 UTF-16
        /// characters, "w" for 2 bytes, "d" for 4) and column 1 is the field name. Row order is
        /// byte order, so each offset is the sum of the sizes above it: dmSize lands at 68,
        /// dmFields at 72, dmCollate at 100 and dmFormName at 102. Inserting or reordering rows
        /// moves every later offset.
        /// </summary>
        private static string[,] CreateDevmodeStruct()
        {
            string[,] devModeStruct = new string[34, 2];
            // name
            devModeStruct[0, 0] = "c32";
            devModeStruct[0, 1] = "dmDeviceName";
            // spec version
            devModeStruct[1, 0] = "w";
            devModeStruct[1, 1] = "dmSpecVersion";
            // driver version
            devModeStruct[2, 0] = "w";
            devModeStruct[2, 1] = "dmDriverVersion";
            // size
            devModeStruct[3, 0] = "w";
            devModeStruct[3, 1] = "dmSize";
            // driver extra
            devModeStruct[4, 0] = "w";
            devModeStruct[4, 1] = "dmDriverExtra";
            // fields
            devModeStruct[5, 0] = "d";
            devModeStruct[5, 1] = "dmFields";
            // orientation
            devModeStruct[6, 0] = "w";
            devModeStruct[6, 1] = "dmOrientation";
            // paper size
            devModeStruct[7, 0] = "w";
            devModeStruct[7, 1] = "dmPaperSize";
            // paper length
            devModeStruct[8, 0] = "w";
            devModeStruct[8, 1] = "dmPaperLength";
            // paper width
            devModeStruct[9, 0] = "w";
            devModeStruct[9, 1] = "dmPaperWidth";
            // scale
            devModeStruct[10, 0] = "w";
            devModeStruct[10, 1] = "dmScale";
            // copies
            devModeStruct[11, 0] = "w";
            devModeStruct[11, 1] = "dmCopies";
            // defaultsource
            devModeStruct[12, 0] = "w";
            devModeStruct[12, 1] = "dmDefaultSource";
            // printquality
            devModeStruct[13, 0] = "w";
            devModeStruct[13, 1] = "dmPrintQuality";
            // color
            devModeStruct[14, 0] = "w";
            devModeStruct[14, 1] = "dmColor";
            // duplex
            devModeStruct[15, 0] = "w";
            devModeStruct[15, 1] = "dmDuplex";
            // y resolution
            devModeStruct[16, 0] = "w";
            devModeStruct[16, 1] = "dmYResolution";
            // tt option
            devModeStruct[17, 0] = "w";
            devModeStruct[17, 1] = "dmTTOption";
           // collate
            devModeStruct[18, 0] = "w";
            devModeStruct[18, 1] = "dmCollate";
           // form name
            devModeStruct[19, 0] = "c32";
            devModeStruct[19, 1] = "dmFormName";
            //log pixels
            devModeStruct[20, 0] = "w";
            devModeStruct[20, 1] = "dmLogPixels";
            // bits per pel
            devModeStruct[21, 0] = "d";
            devModeStruct[21, 1] = "dmBitsPerPel";
            // pels width
            devModeStruct[22, 0] = "d";
            devModeStruct[22, 1] = "dmPelsWidth";
            // pels height
            devModeStruct[23, 0] = "d";
            devModeStruct[23, 1] = "dmPelsHeight";
            // nup
            devModeStruct[24, 0] = "d";
            devModeStruct[24, 1] = "dmNup";
            // display frequency
            devModeStruct[25, 0] = "d";
            devModeStruct[25, 1] = "dmDisplayFrequency";
            // icm method
            devModeStruct[26, 0] = "d";
            devModeStruct[26, 1] = "dmICMMethod";
            // icm intent
            devModeStruct[27, 0] = "d";
            devModeStruct[27, 1] = "dmICMIntent";
            // media type
            devModeStruct[28, 0] = "d";
            devModeStruct[28, 1] = "dmMediaType";
            // dither type
            devModeStruct[29, 0] = "d";
            devModeStruct[29, 1] = "dmDitherType";
            // reserved1
            devModeStruct[30, 0] = "d";
            devModeStruct[30, 1] = "dmReserved1";
            // reserved2
            devModeStruct[31, 0] = "d";
            devModeStruct[31, 1] = "dmReserved2";
            // panning width
            devModeStruct[32, 0] = "d";
            devModeStruct[32, 1] = "dmPanningWidth";
            // panning height
            devModeStruct[33, 0] = "d";
            devModeStruct[33, 1] = "dmPanningHeight";
            // Sets the shared size before the table is returned. CreateByteArray needs both
            // statics, and the type initializer fills both before any instance method runs.
            devModeStructSize = calcStructSize(devModeStruct);
            return devModeStruct;
        }
        /// <summary>
        /// Built once per type. Every offset lookup walks this shared table, and no code here
        /// modifies it.
        /// </summary>
        private static string[,] devModeStruct = CreateDevmodeStruct();
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public PrinterDevMode()
        {
            // Defaults are portrait (1), letter (1), one copy, collate on (1) and high quality
            // (-4). PaperLength and PaperWidth stay 0, FormName stays null, and Buffer stays null
            // until CreateByteArray or FromByteArray runs.
            Orientation = DMOrientPortrait;
            PaperSize = DMPaperLetter;
            Count = 1;
            Collate = DMCollateTrue;
            PrintQuality = DMResHigh;
        }
        /// <summary>
        /// Conversion from ImaDevmode to PrinterDevMode
        /// </summary>
        /// <param name="dev"></param>
        public PrinterDevMode(ImaDevMode dev) :this()
        {
            // A zero in the source counts as unset and keeps the default above, since ImaDevMode
            // leaves unflagged values at 0. Width, length and form name are copied even when 0 or
            // null. dev must not be null.
            if (dev.Orientation != 0) Orientation = dev.Orientation;
            if (dev.PaperSize != 0) PaperSize = dev.PaperSize;
            if (dev.Copies != 0) Count = dev.Copies;
            if (dev.PrintQuality != 0) PrintQuality = dev.PrintQuality;
            if (dev.Collate != 0) Collate = dev.Collate;
            PaperWidth = dev.PaperWidth;
            PaperLength = dev.PaperLength;
            FormName = dev.FormName;
            // Builds Buffer at once, so an instance made this way can be marshalled without
            // further setup.
            CreateByteArray();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Raw layout bytes. The properties below copy only some fields, and changes to them reach
        /// Buffer only through CreateByteArray or UpdateByteArray.
        /// </summary>
        public byte[] Buffer { get; set; }
        public short Orientation { get; set; }
        public short PaperSize { get; set; }
        public short PaperLength { get; set; }
        public short PaperWidth { get; set; }
        /// <summary>
        /// Written to and read from dmCopies.
        /// </summary>
        public short Count { get; set; }
        public short PrintQuality { get; set; }
        public short Collate { get; set; }
        public string FormName { get; set; }
        #endregion

        #region Methods

        #region Static methods

        /// <summary>
        /// Sums getTypeSize over column 0 of each row; the table built here gives 220. A row with
        /// an unknown type code adds 0.
        /// </summary>
        private static int calcStructSize(string[,] arr)
        {
            // arr should have size: n*2
            int size = 0;
            for (int i = 0; i < arr.GetLength(0); i++)
            {
                string strType = arr[i, 0];
                size += getTypeSize(strType);
            }

            return size;
        }

        /// <summary>
        /// Maps a type code to a byte count. "c" followed by a number gives that many 16-bit
        /// characters times 2, so "c32" gives 64; "w" gives 2 and "d" gives 4. Any other code
        /// traces an error and returns 0, so that field takes no space in offset sums. A "c" with a
        /// non-numeric tail makes Int32.Parse throw FormatException.
        /// </summary>
        private static int getTypeSize(string type)
        {
            // number of bytes
            if (type.StartsWith("c", StringComparison.Ordinal))
            {
                return Int32.Parse(type.Substring(1), CultureInfo.InvariantCulture) * 2; // number of 16-bit characters * 2
            }
            if (type.Equals("w", StringComparison.Ordinal))
            {
                return 2;
            }
            else if (type.Equals("d", StringComparison.Ordinal))
            {
                return 4;
            }

            Trace.TraceError("Error calculating type size");
            return 0;
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Starts from a new zeroed 220-byte array, so fields not written below, such as
        /// dmDeviceName and dmDriverExtra, stay zero. Assigning Buffer at the end discards any
        /// previous bytes.
        /// </summary>
        public void CreateByteArray()
        {
            byte[] array = new byte[devModeStructSize];
            // dmSize is a word holding the public part's length. UpdateByteArray later compares it
            // with 220 to decide whether to grow the buffer.
            setDMvar(array, "dmSize", devModeStructSize);
            setDMvar(array, "dmSpecVersion", DMSpecVersion);
            // Evaluates to 34051 (0x8503); with PaperSize 0 the next step raises it to 34063.
            Int32 fields = DOrientation | DPaperSize | DMCopies | DPrintQuality | DCollate;
            // if paper size predefined, do not include fields paper length and width
            if (PaperSize == 0)
            {
                fields |= DMPaperLength | DMPaperWidth;
            }
            setDMvar(array, "dmFields", fields);
            setDMvar(array, "dmOrientation", Orientation);
            setDMvar(array, "dmPaperSize", PaperSize);
            setDMvar(array, "dmCopies", Count);
            setDMvar(array, "dmPrintQuality", PrintQuality);
            setDMvar(array, "dmCollate", Collate);
            // Length and width are written only together with their field bits, so a layout built
            // for a predefined size keeps zeros there.
            if (PaperSize == 0)
            {
                setDMvar(array, "dmPaperLength", PaperLength);
                setDMvar(array, "dmPaperWidth", PaperWidth);
            }

            Buffer = array;
        }

        /// <summary>
        /// Patches the current Buffer with the property values and keeps its other bytes, unlike
        /// CreateByteArray, which starts over. It does nothing when Buffer is null.
        /// </summary>
        public void UpdateByteArray()
        {
            if (Buffer == null) return;
            // dmSize sits in bytes 68-69, so Buffer must hold at least 70 bytes at this point.
            int bufSize = getDMvar(Buffer, "dmSize");

            // A buffer whose recorded dmSize is shorter than the layout is copied into a new
            // array with a 220-byte public part followed by the driver bytes, so that writes at
            // later offsets, such as dmFormName at byte 102, stay in range. dmSize is then raised
            // to match.
            if (bufSize < devModeStructSize)
            {
                // Example: a 200-byte buffer whose dmSize says 156 keeps 156 public bytes and
                // moves the other 44 to offset 220, giving a 264-byte buffer. If dmSize is larger
                // than the array, publicSize is capped at Buffer.Length and extraSize is 0.
                int publicSize = Math.Min(bufSize, Buffer.Length);
                int extraSize = Buffer.Length - publicSize;
                byte[] bigger = new byte[devModeStructSize + extraSize];
                Array.Copy(Buffer, 0, bigger, 0, publicSize);
                Array.Copy(Buffer, publicSize, bigger, devModeStructSize, extraSize);
                setDMvar(bigger, "dmSize", devModeStructSize);
                Buffer = bigger;
            }
            setDMvar(Buffer, "dmSpecVersion", DMSpecVersion);
            // Bits already present in dmFields survive. The required bits are only added here,
            // never cleared.
            int fields = getDMvar(Buffer, "dmFields");
            fields |= DOrientation | DPaperSize | DMCopies | DPrintQuality | DCollate;
            // if paper size predefined, do not include fields paper length and width
            if (PaperSize == 0)
            {
                fields |= DMPaperLength | DMPaperWidth;
            }
            setDMvar(Buffer, "dmFields", fields);
            setDMvar(Buffer, "dmOrientation", Orientation);
            setDMvar(Buffer, "dmPaperSize", PaperSize);
            setDMvar(Buffer, "dmCopies", Count);
            setDMvar(Buffer, "dmPrintQuality", PrintQuality);
            setDMvar(Buffer, "dmCollate", Collate);
            if (PaperSize == 0)
            {
                setDMvar(Buffer, "dmPaperLength", PaperLength);
                setDMvar(Buffer, "dmPaperWidth", PaperWidth);
            }
            // A null FormName leaves the stored form name bytes as they are. A non-null one
            // overwrites all 64 bytes from offset 102.
            if (FormName != null)
            {
                setDMstring(Buffer, "dmFormName", FormName);
            }
        }

        /// <summary>
        /// Keeps the given array itself as Buffer, not a copy, so later UpdateByteArray calls write
        /// into the caller's array unless it has to grow. Only fields whose dmFields bit is set are
        /// decoded; the others keep their current values. The array must reach past dmFields (76
        /// bytes), and past dmFormName (166) when bit 65536 is set.
        /// </summary>
        public void FromByteArray(byte[] array)
        {
            Buffer = array;
            int fields = getDMvar(array, "dmFields");
            // getDMvar returns words unsigned, from 0 to 65535. The cast to short restores
            // negative values such as the print-quality constants.
            if ((fields & DOrientation) != 0) Orientation = (short)getDMvar(array, "dmOrientation");
            if ((fields & DPaperSize) != 0) PaperSize = (short)getDMvar(array, "dmPaperSize");
            if ((fields & DMPaperLength) != 0) PaperLength = (short)getDMvar(array, "dmPaperLength");
            if ((fields & DMPaperWidth) != 0) PaperWidth = (short)getDMvar(array, "dmPaperWidth");
            if ((fields & DMCopies) != 0) Count = (short)getDMvar(array, "dmCopies");
            if ((fields & DPrintQuality) != 0) PrintQuality = (short)getDMvar(array, "dmPrintQuality");
            if ((fields & DCollate) != 0) Collate = (short)getDMvar(array, "dmCollate");
            if ((fields & DFormName) != 0) FormName = getDMstring(array, "dmFormName");
        }

        /// <summary>
        /// Finds the field by walking the layout and adding each earlier field's size, then stores
        /// val little-endian, low byte first. For dmCollate the walk reaches offset 100, so collate
        /// 1 is written as bytes 01 00 at 100 and 101. Word fields keep only the low 16 bits of
        /// val. A string field (size 64) or an unknown name traces an error and writes nothing.
        /// </summary>
        private static void setDMvar(byte[] array, string vari, int val)
        {
            // find wanted var in array
            int currentOffset = 0;
            for (int i = 0; i < devModeStruct.GetLength(0); i++)
            {
                string typeStr = devModeStruct[i, 0];
                string varStr = devModeStruct[i, 1];
                int typeSize = getTypeSize(typeStr);

                // String.Equals here is ordinal and case-sensitive, so a name must match the table
                // exactly; "dmsize" would not match.
                if (varStr.Equals(vari))
                {
                    if (typeSize == 2) // word
                    {
                        array[currentOffset] = (byte)(val & 0xFF);
                        array[currentOffset + 1] = (byte)((val >> 8) & 0xFF);
                        return;
                    }
                    else if (typeSize == 4) // dword
                    {
                        array[currentOffset] = (byte)(val & 0xFF);
                        array[currentOffset + 1] = (byte)((val >> 8) & 0xFF);
                        array[currentOffset + 2] = (byte)((val >> 16) & 0xFF);
                        array[currentOffset + 3] = (byte)((val >> 24) & 0xFF);
                        return;
                    }
                    else
                    {
                        Trace.TraceError("Setting wrong variable");
                        return;
                    }
                }
                else
                {
                    currentOffset += typeSize;
                }
            }
            Trace.TraceError("Error setting variable " + vari);
        }

        /// <summary>
        /// Mirrors setDMvar and reads little-endian at the same computed offset. Words come back as
        /// 0-65535 with no sign. For dwords, a top byte shifted by 24 can make the int negative,
        /// which matches the stored 32-bit pattern. An unknown name or a string field returns 0
        /// after a trace, which looks the same as a stored 0.
        /// </summary>
        private static int getDMvar(byte[] array, String vari)
        {
            // find wanted var in array
            int currentOffset = 0;
            for (int i = 0; i < devModeStruct.GetLength(0); i++)
            {
                string typeStr = devModeStruct[i, 0];
                string varStr = devModeStruct[i, 1];
                int typeSize = getTypeSize(typeStr);

                if (varStr.Equals(vari))
                {
                    if (typeSize == 2) // word
                    {
                        return (array[currentOffset] & 0xFF) + ((array[currentOffset + 1] & 0xFF) << 8);
                    }
                    else if (typeSize == 4) // dword
                    {
                        return (array[currentOffset] & 0xFF) +
                               ((array[currentOffset + 1] & 0xFF) << 8) +
                               ((array[currentOffset + 2] & 0xFF) << 16) +
                               ((array[currentOffset + 3] & 0xFF) << 24);
                    }
                    else
                    {
                        Trace.TraceError("Getting wrong variable");
                        return 0;
                    }
                }
                else
                {
                    currentOffset += typeSize;
                }
            }
            Trace.TraceError("Error getting variable " + vari);
            return 0;
        }

        /// <summary>
        /// Reads up to 32 UTF-16LE characters from the field's offset and stops at the first 00 00
        /// pair on an even byte boundary. Example: bytes 41 00 34 00 00 00 give length 2 and the
        /// string "A4". An unknown name returns null after a trace.
        /// </summary>
        private static String getDMstring(byte[] array, String vari)
        {
            // find wanted var in array
            int currentOffset = 0;
            for (int i = 0; i < devModeStruct.GetLength(0); i++)
            {
                string typeStr = devModeStruct[i, 0];
                string varStr = devModeStruct[i, 1];
                int typeSize = getTypeSize(typeStr);

                if (varStr.Equals(vari))
                {
                    // Defaults to the full 32 characters, which is used when the loop finds no
                    // terminator in the 64 bytes.
                    int length = typeSize / 2;
                    for (int j = 0; j < typeSize; j = j + 2)
                    {
                        if ((array[currentOffset + j] == 0) && (array[currentOffset + j + 1] == 0))
                        {
                            length = j / 2;
                            break;
                        }
                    }
                    char[] ch = new char[length];
                    for (int j = 0; j < length; j++)
                    {
                        Int32 low = array[currentOffset + 2 * j];
                        Int32 high = array[currentOffset + 2 * j + 1] << 8;
                        ch[j] = (char)(low | high);
                    }

                    return new String(ch);
                }
                else
                {
                    currentOffset += typeSize;
                }
            }
            Trace.TraceError("Error getting variable " + vari);
            return null;
        }

        /// <summary>
        /// Encodes str as UTF-16LE into the 64-byte field and zero-fills the rest. Characters past
        /// the 32nd are dropped, and a 32-character string fills the field with no terminating zero
        /// pair; getDMstring still reads it back because it stops at 32. Example: "A4" writes 41 00
        /// 34 00 followed by 60 zero bytes.
        /// </summary>
        private static void setDMstring(byte[] array, String vari, String str)
        {
            // find wanted var in array
            int currentOffset = 0;
            for (int i = 0; i < devModeStruct.GetLength(0); i++)
            {

                string typeStr = devModeStruct[i, 0];
                string varStr = devModeStruct[i, 1];
                int typeSize = getTypeSize(typeStr);

                if (varStr.Equals(vari))
                {
                    // calculate
                    byte[] tmp = null;
                    if (str != null)
                    {
                        // The capacity is only a starting size and the stream grows, so tmp can be
                        // longer than the field. The copy loop below takes only its first typeSize
                        // bytes.
                        MemoryStream ms = new MemoryStream(typeSize);
                        // Writing a char array through BinaryWriter emits only the encoded
                        // characters with no length prefix, so tmp holds two bytes per UTF-16 code
                        // unit.
                        BinaryWriter bw = new BinaryWriter(ms, Encoding.Unicode);

                        // If an IOException is raised, tmp stays null and the loop below fills the
                        // whole field with zeros.
                        try
                        {
                            bw.Write(str.ToCharArray());
                            bw.Flush();
                            tmp = ms.ToArray();
                        }
                        catch (IOException)
                        {
                        }
                    }
                    for (int j = 0; j < typeSize; j = j + 2)
                    {
                        if (tmp != null)
                        {
                            // tmp always has an even length, so this copies whole characters while
                            // any remain and writes zeros for the rest of the field.
                            if (j < tmp.Length - 1)
                            {
                                array[currentOffset + j] = tmp[j];
                                array[currentOffset + j + 1] = tmp[j + 1];
                            }
                            else
                            {
                                array[currentOffset + j] = 0;
                                array[currentOffset + j + 1] = 0;
                            }
                        }
                        else
                        {
                            array[currentOffset + j] = 0;
                            array[currentOffset + j + 1] = 0;
                        }
                        
                    }

                    return;
                }
                else
                {
                    currentOffset += typeSize;
                }
            }
            Trace.TraceError("Error setting variable " + vari);
        }
        #endregion

        #endregion
    }

           
}

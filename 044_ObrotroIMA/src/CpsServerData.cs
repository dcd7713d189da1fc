/*
 * Holds server data as plain settable properties with no logic of their own: CpsServerData carries
 * identity, version, zone, address and per-feature settings, and CpsServerDataExt carries a
 * smaller extra set keyed by the same ServerName. Both derive from ImaCustomData, so filling or
 * sending their values happens outside these classes. Nothing here validates a value or ties one
 * field to another, and strings and arrays stay null until assigned.
 */
using System;

namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents server data fields retrievable via the IMA API.
    /// </summary>
    public class CpsServerData : ImaCustomData
    {
        /// <summary>
        /// The server name.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// The unique ID for the selected server.
        /// </summary>
        public ulong ServerUid { get; set; }
        
        /// <summary>
        /// ServerFolderUid is a ulong like ServerUid, but no link between the two is kept here.
        /// </summary>
        public ulong ServerFolderUid { get; set; }
        public string Product { get; set; }
        public string CpsVersion { get; set; }
        public string WinNTServicePack { get; set; }
        public string CpsWinServicePack { get; set; }
        public string CpsEdition { get; set; }
        public string ZoneName { get; set; }
        /// <summary>
        /// A byte, so the ranking is limited to 0 through 255.
        /// </summary>
        public byte ZoneRanking { get; set; }
        /// <summary>
        /// CpsBuild is a signed 64-bit value, unlike the UInt32 Windows version fields below, so it
        /// can hold a negative number.
        /// </summary>
        public Int64 CpsBuild { get; set; }
        public UInt32 CpsInstallDate { get; set; }
        public UInt32 WinNTVerMajor { get; set; }
        public UInt32 WinNTVerMinor { get; set; }
        public UInt32 WinNTBuild { get; set; }
        public UInt32 PlatformId { get; set; }
        public UInt16 ProcessorArchitecture { get; set; }
        /// <summary>
        /// An array with no length rule; it is null on a new object until set.
        /// </summary>
        public string[] TcpAddress { get; set; }
        public UInt32 IcaPort { get; set; }
        public bool EnableLogOn { get; set; }
        /// <summary>
        /// Each UseFarm...Setting flag and the Enable flag after it are separate booleans; setting
        /// one leaves the other unchanged.
        /// </summary>
        public bool UseFarmAcrSetting { get; set; }
        public bool EnableAcr { get; set; }
        public bool LogAcrAttempts { get; set; }
        public bool UseFarmIcaDisplaySettings { get; set; }
        public bool AlternateCachingMethod { get; set; }
        public bool NoRedundantGraphics { get; set; }
        /// <summary>
        /// Signed 64-bit with no range check, so zero or a negative size can be stored.
        /// </summary>
        public Int64 IcaVideoBufferSize { get; set; }
        public bool DegradationBias { get; set; }
        public bool NotifyDegradation { get; set; }
        public bool UseFarmIcaKeepAliveSetting { get; set; }
        public bool EnableIcaKeepAlive { get; set; }
        public Int64 IcaKeepAliveTimeout { get; set; }
        public bool ViewLSAllowed { get; set; }
        public bool UseFarmLicenseServerSetting { get; set; }
        public string LicenseServerName { get; set; }
        public UInt64 LicenseServerPort { get; set; }
        public bool UseFarmCpuManagementSetting { get; set; }
        public bool EnableCpuManagement { get; set; }
        public bool UseFarmMemOptSetting { get; set; }
        public bool EnableMemOpt { get; set; }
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
        /// <summary>
        /// MABufferSize keeps its value when MAUseDefaultBufferSize is true; the class does not
        /// choose between them.
        /// </summary>
        public UInt32 MABufferSize { get; set; }
        public bool MAUseDefaultBufferSize { get; set; }
        public bool TrustXmlRequests { get; set; }
        public UInt32 RadeServicePack { get; set; }
        public string RadeProductVersion { get; set; }
        public bool IsShadowingConsoleAllowed { get; set; }
        public string InstallLocation { get; set; }

        public bool EnableVip { get; set; }
        public bool EnableVipLoopback { get; set; }
        public bool EnableVipLogging { get; set; }
        public bool InheritVipLogging { get; set; }
        public bool ViewOtherSettingsAllowed { get; set; }

        /// <summary>
        /// Result is a plain UInt32 that nothing in this class reads or checks.
        /// </summary>
        public UInt32 Result { get; set; }
}

    /// <summary>
    /// Extra server settings that share the names ServerName, ViewSnmpAllowed and
    /// ViewOtherSettingsAllowed with CpsServerData but are separate properties, so the two objects
    /// are not kept in step.
    /// </summary>
    public class CpsServerDataExt : ImaCustomData
    {
        public string ServerName { get; set; }
        public bool EnableShadowing { get; set; }
        public bool EnableShadowLogging { get; set; }
        public bool ForceShadowLogging { get; set; }
        /// <summary>
        /// XmlPortNumber is a signed int while RdpPort is UInt32, so values above Int32.MaxValue
        /// fit only in RdpPort.
        /// </summary>
        public int XmlPortNumber { get; set; }
        public UInt32 RdpPort { get; set; }
        /// <summary>
        /// VipAddressCount is a count only; this class holds no matching address list.
        /// </summary>
        public UInt32 VipAddressCount { get; set; }
        public bool ViewSnmpAllowed { get; set; }

        public bool EnableSnmpAgent { get; set; }
        public bool ViewOtherSettingsAllowed { get; set; }

        public UInt32 Result { get; set; }
}
}

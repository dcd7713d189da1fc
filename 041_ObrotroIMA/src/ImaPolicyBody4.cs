/*
 * Holds a flat set of policy values as public auto-properties on an ImaCustomData subclass, with
 * no methods, checks or links between members. Most settings come as a group: an int named for the
 * setting, a UInt64 with the same name plus SearchReference, and further ints or string arrays
 * named with the setting as prefix. Each property keeps whatever is assigned, and setting one
 * never changes another. A new instance starts with every int and UInt64 at 0 and every string and
 * string array at null, so readers must handle null lists.
 */
using System;
using Obrotro.IMA.SystemServices;

namespace Obrotro.IMA
{
#region generated code - DO NOT MODIFY!
    /// <summary>
    /// Derives from ImaCustomData and adds only storage; this class has no code that reads,
    /// converts or validates these values, so renaming or retyping a public property changes the
    /// surface callers compile against.
    /// </summary>
    public class ImaPolicyBody4 : ImaCustomData
    {
        /// <summary>
        /// Version is a plain int starting at 0; nothing here compares it with the properties that
        /// follow.
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Each base setting in this first run is an int whose SearchReference partner is not
        /// beside it but in the later run of UInt64 properties that begins with
        /// DisableClientDriveMappingSearchReference.
        /// </summary>
        public int DisableClientDriveMapping { get; set; }
        /// <summary>
        /// These four ints carry the DisableClientDriveMapping prefix but are independent of it: a
        /// value of 1 here with DisableClientDriveMapping left at 0 is stored as is.
        /// </summary>
        public int DisableClientDriveMappingDisableFloppyDrive { get; set; }
        public int DisableClientDriveMappingDisableHardDrive { get; set; }
        public int DisableClientDriveMappingDisableCdrom { get; set; }
        public int DisableClientDriveMappingDisableRemote { get; set; }
        public int DisableClientPrinterMapping { get; set; }
        public int DisableClientLptPortMapping { get; set; }
        public int DisableClientComportMapping { get; set; }
        public int DisableClientClipboardMapping { get; set; }
        public int DisableClientAudioMapping { get; set; }
        public int DisableOemVirtualChannels { get; set; }
        public int ConnectClientDriveAtLogOn { get; set; }
        public int ConnectClientDriveAtLogOnTurnOn { get; set; }
        public int ConnectClientPrinterAtLogOn { get; set; }
        /// <summary>
        /// ConnectClientPrinterAtLogOnOption is an int rather than an enum, so any int, negatives
        /// included, can be assigned.
        /// </summary>
        public int ConnectClientPrinterAtLogOnOption { get; set; }
        public int DefaultToMainClientPrinter { get; set; }
        public int DefaultToMainClientPrinterTurnOn { get; set; }
        public int ClientSecurityRequirement { get; set; }
        /// <summary>
        /// ClientSecurityRequirementAllowedList is an int, unlike the string array lists further
        /// down such as ConfigureShadowersAllowList.
        /// </summary>
        public int ClientSecurityRequirementAllowedList { get; set; }
        public int DisableAutoClientUpdate { get; set; }
        public int AllowServerFta { get; set; }
        public int AllowServerFtaTurnOn { get; set; }
        public int LimitConcurrentLogOnSessions { get; set; }
        /// <summary>
        /// The AllowedNumber and AllowedBandwidth ints have no range check; 0 and negative values
        /// are kept as assigned.
        /// </summary>
        public int LimitConcurrentLogOnSessionsAllowedNumber { get; set; }
        public int LimitPrinterBandwidth { get; set; }
        public int LimitPrinterBandwidthAllowedBandwidth { get; set; }
        public int UseLocalTimeOfClient { get; set; }
        public int DisableLocalTimeEstimation { get; set; }
        /// <summary>
        /// ShadowOptions is followed by three ints sharing its prefix; they are separate
        /// properties, not bits packed into ShadowOptions.
        /// </summary>
        public int ShadowOptions { get; set; }
        public int ShadowOptionsEnable { get; set; }
        public int ShadowOptionsNotify { get; set; }
        public int ShadowOptionsInput { get; set; }
        public int ConfigureShadowers { get; set; }
        /// <summary>
        /// Both shadower lists are string arrays that start as null; a reader sees null and an
        /// empty array as different values.
        /// </summary>
        public string[] ConfigureShadowersAllowList { get; set; }
        public string[] ConfigureShadowersDenyList { get; set; }
        /// <summary>
        /// Each UInt64 in this run pairs by name with an int setting above, formed by appending
        /// SearchReference; each starts at 0 and can hold values up to 18446744073709551615.
        /// </summary>
        public UInt64 DisableClientDriveMappingSearchReference { get; set; }
        public UInt64 DisableClientPrinterMappingSearchReference { get; set; }
        public UInt64 DisableClientLptPortMappingSearchReference { get; set; }
        public UInt64 DisableClientComportMappingSearchReference { get; set; }
        public UInt64 DisableClientClipboardMappingSearchReference { get; set; }
        public UInt64 DisableClientAudioMappingSearchReference { get; set; }
        public UInt64 DisableOemVirtualChannelsSearchReference { get; set; }
        public UInt64 ConnectClientDriveAtLogOnSearchReference { get; set; }
        public UInt64 ConnectClientPrinterAtLogOnSearchReference { get; set; }
        public UInt64 DefaultToMainClientPrinterSearchReference { get; set; }
        public UInt64 ClientSecurityRequirementSearchReference { get; set; }
        public UInt64 DisableAutoClientUpdateSearchReference { get; set; }
        public UInt64 AllowServerFtaSearchReference { get; set; }
        public UInt64 LimitConcurrentLogOnSessionsSearchReference { get; set; }
        public UInt64 LimitPrinterBandwidthSearchReference { get; set; }
        public UInt64 UseLocalTimeOfClientSearchReference { get; set; }
        public UInt64 DisableLocalTimeEstimationSearchReference { get; set; }
        public UInt64 ShadowOptionsSearchReference { get; set; }
        public UInt64 ConfigureShadowersSearchReference { get; set; }
        /// <summary>
        /// From here on each group is written together: the setting int, then its SearchReference,
        /// then its detail values, as with ClientDriveBandwidth and
        /// ClientDriveBandwidthAllowedBandwidth.
        /// </summary>
        public int ClientDriveBandwidth { get; set; }
        public UInt64 ClientDriveBandwidthSearchReference { get; set; }
        public int ClientDriveBandwidthAllowedBandwidth { get; set; }
        public int ClientLptBandwidth { get; set; }
        public UInt64 ClientLptBandwidthSearchReference { get; set; }
        public int ClientLptBandwidthAllowedBandwidth { get; set; }
        public int ClientComBandwidth { get; set; }
        public UInt64 ClientComBandwidthSearchReference { get; set; }
        public int ClientComBandwidthAllowedBandwidth { get; set; }
        public int ClientClipboardBandwidth { get; set; }
        public UInt64 ClientClipboardBandwidthSearchReference { get; set; }
        public int ClientClipboardBandwidthAllowedBandwidth { get; set; }
        public int ClientAudioBandwidth { get; set; }
        public UInt64 ClientAudioBandwidthSearchReference { get; set; }
        public int ClientAudioBandwidthAllowedBandwidth { get; set; }
        public int ClientOemvcBandwidth { get; set; }
        public UInt64 ClientOemvcBandwidthSearchReference { get; set; }
        public int ClientOemvcBandwidthAllowedBandwidth { get; set; }
        public int OverallBandwidth { get; set; }
        public UInt64 OverallBandwidthSearchReference { get; set; }
        public int OverallBandwidthAllowedBandwidth { get; set; }
        public int ClientPrintDriverToUse { get; set; }
        public UInt64 ClientPrintDriverToUseSearchReference { get; set; }
        public int ClientPrintDriverToUseSelection { get; set; }
        public int ClientAudioQuality { get; set; }
        public UInt64 ClientAudioQualitySearchReference { get; set; }
        public int ClientAudioQualityQuality { get; set; }
        public int ClientAudioMicrophone { get; set; }
        public UInt64 ClientAudioMicrophoneSearchReference { get; set; }
        public int ClientAudioMicrophoneTurnOn { get; set; }
        public int PreventLogOns { get; set; }
        public UInt64 PreventLogOnsSearchReference { get; set; }
        public int TurnoffWallpaper { get; set; }
        public UInt64 TurnoffWallpaperSearchReference { get; set; }
        public int TurnoffMenuWindowAnimation { get; set; }
        public UInt64 TurnoffMenuWindowAnimationSearchReference { get; set; }
        public int DoNotShowWindowContentsWhileDragging { get; set; }
        public UInt64 DoNotShowWindowContentsWhileDraggingSearchReference { get; set; }
        public int ClientPrintingForNetworkPrinter { get; set; }
        public UInt64 ClientPrintingForNetworkPrinterSearchReference { get; set; }
        public int ClientPrintingForNetworkPrinterTurnOn { get; set; }
        /// <summary>
        /// LossyCompression is followed by its SearchReference and three ints; the moving-image and
        /// heavyweight ints that share its prefix are declared much further down, after
        /// StreamedAppDelivery, and belong to this group only by name.
        /// </summary>
        public int LossyCompression { get; set; }
        public UInt64 LossyCompressionSearchReference { get; set; }
        public int LossyCompressionLevel { get; set; }
        public int LossyCompressionThresholdEnabled { get; set; }
        public int LossyCompressionThreshold { get; set; }
        public int ZonePreferenceAndFailover { get; set; }
        public UInt64 ZonePreferenceAndFailoverSearchReference { get; set; }
        /// <summary>
        /// ZonePreferenceAndFailoverZonesList is a string array left null until set.
        /// </summary>
        public string[] ZonePreferenceAndFailoverZonesList { get; set; }
        public int DisablePWMgr { get; set; }
        public UInt64 DisablePWMgrSearchReference { get; set; }
        public int PWMgrServer { get; set; }
        public UInt64 PWMgrServerSearchReference { get; set; }
        /// <summary>
        /// PWMgrServerServer is a string array despite the singular name, so it can hold zero, one
        /// or several entries.
        /// </summary>
        public string[] PWMgrServerServer { get; set; }
        public int LegacyClientPrinters { get; set; }
        public UInt64 LegacyClientPrintersSearchReference { get; set; }
        public int LegacyClientPrintersTurnOn { get; set; }
        public int ModifiedPrinterProperties { get; set; }
        public UInt64 ModifiedPrinterPropertiesSearchReference { get; set; }
        public int ModifiedPrinterPropertiesWriteMethod { get; set; }
        public int PrintDriverAutoInstall { get; set; }
        public UInt64 PrintDriverAutoInstallSearchReference { get; set; }
        public int PrintDriverAutoInstallTurnOn { get; set; }
        /// <summary>
        /// CdmDiskReadAhead and CdmAsyncWrites have only a setting and its SearchReference, while
        /// CdmDirectoryCaching adds a Timeout int whose unit is not given here.
        /// </summary>
        public int CdmDiskReadAhead { get; set; }
        public UInt64 CdmDiskReadAheadSearchReference { get; set; }
        public int CdmAsyncWrites { get; set; }
        public UInt64 CdmAsyncWritesSearchReference { get; set; }
        public int CdmDirectoryCaching { get; set; }
        public UInt64 CdmDirectoryCachingSearchReference { get; set; }
        public int CdmDirectoryCachingTimeout { get; set; }
        public int PdaDevices { get; set; }
        public UInt64 PdaDevicesSearchReference { get; set; }
        public int TwainRedirection { get; set; }
        public UInt64 TwainRedirectionSearchReference { get; set; }
        /// <summary>
        /// TwainRedirection has both an Enabled int and a CompressionLevel int, and neither is
        /// checked against the other.
        /// </summary>
        public int TwainRedirectionEnabled { get; set; }
        public int TwainRedirectionCompressionLevel { get; set; }
        public int ClientTwainBandwidth { get; set; }
        public UInt64 ClientTwainBandwidthSearchReference { get; set; }
        public int ClientTwainBandwidthAllowedBandwidth { get; set; }
        /// <summary>
        /// DefaultToMainClientPrinter's extra values are split: its TurnOn int sits in the first
        /// run, while this printer list and the single NetworkDefault string come here, both null
        /// until assigned.
        /// </summary>
        public string[] DefaultToMainClientPrinterPrinters { get; set; }
        public string DefaultToMainClientPrinterNetworkDefault { get; set; }
        public int StreamedAppDelivery { get; set; }
        public UInt64 StreamedAppDeliverySearchReference { get; set; }
        public int StreamedAppDeliveryDeliveryOption { get; set; }
        /// <summary>
        /// These four ints join the LossyCompression group only by name prefix;
        /// LossyCompressionHeavyweightEnabled has no threshold partner.
        /// </summary>
        public int LossyCompressionMovingImageAggression { get; set; }
        public int LossyCompressionMovingImageThresholdEnabled { get; set; }
        public int LossyCompressionMovingImageThreshold { get; set; }
        public int LossyCompressionHeavyweightEnabled { get; set; }
        /// <summary>
        /// DisableSpecialFolderRedirection ends the class with just a setting and its
        /// SearchReference.
        /// </summary>
        public int DisableSpecialFolderRedirection { get; set; }
        public UInt64 DisableSpecialFolderRedirectionSearchReference { get; set; }
    }
#endregion
}

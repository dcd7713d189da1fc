/*
 * Flat record of policy settings with no logic. Most settings are an int value plus a ulong search
 * reference, and many add detail fields such as TurnOn flags, allowed bandwidths, options or
 * string lists. The first 19 settings keep their values together and their 19 search references in
 * a later block, in the same order. From ClientDriveBandwidth on, each setting's reference sits
 * directly after its value. Near the end, extra detail fields for earlier settings and percentage
 * forms of the bandwidth limits are appended. Nothing here checks ranges or links a value to its
 * reference.
 */
namespace Obrotro.IMA
{
	public class ImaPolicyBody5 : ImaCustomData
	{
		// OPAQUEDATA_POLICY_BODY_VER5

		#region Properties
		public int Version
		{
			get;
			set;
		}

		/// <summary>
		/// This is the parent value of the drive mapping group. The four following Disable fields
		/// for floppy, hard drive, Cdrom and Remote are its detail fields. Its search reference is
		/// DisableClientDriveMappingSearchReference, further down.
		/// </summary>
		public int DisableClientDriveMapping
		{
			get;
			set;
		}

		public int DisableClientDriveMappingDisableFloppyDrive
		{
			get;
			set;
		}

		public int DisableClientDriveMappingDisableHardDrive
		{
			get;
			set;
		}

		public int DisableClientDriveMappingDisableCdrom
		{
			get;
			set;
		}

		public int DisableClientDriveMappingDisableRemote
		{
			get;
			set;
		}

		public int DisableClientPrinterMapping
		{
			get;
			set;
		}

		public int DisableClientLptPortMapping
		{
			get;
			set;
		}

		public int DisableClientComportMapping
		{
			get;
			set;
		}

		public int DisableClientClipboardMapping
		{
			get;
			set;
		}

		public int DisableClientAudioMapping
		{
			get;
			set;
		}

		public int DisableOemVirtualChannels
		{
			get;
			set;
		}

		/// <summary>
		/// From here on, settings pair a value with a detail field such as TurnOn or Option, still
		/// without inline search references.
		/// </summary>
		public int ConnectClientDriveAtLogOn
		{
			get;
			set;
		}

		public int ConnectClientDriveAtLogOnTurnOn
		{
			get;
			set;
		}

		public int ConnectClientPrinterAtLogOn
		{
			get;
			set;
		}

		public int ConnectClientPrinterAtLogOnOption
		{
			get;
			set;
		}

		/// <summary>
		/// Further detail for this setting, a printer string list and a network default string, is
		/// stored far below as DefaultToMainClientPrinterPrinters and
		/// DefaultToMainClientPrinterNetworkDefault.
		/// </summary>
		public int DefaultToMainClientPrinter
		{
			get;
			set;
		}

		public int DefaultToMainClientPrinterTurnOn
		{
			get;
			set;
		}

		public int ClientSecurityRequirement
		{
			get;
			set;
		}

		/// <summary>
		/// Unlike the other allow-list members, this one is a single int rather than a string
		/// array.
		/// </summary>
		public int ClientSecurityRequirementAllowedList
		{
			get;
			set;
		}

		public int DisableAutoClientUpdate
		{
			get;
			set;
		}

		public int AllowServerFta
		{
			get;
			set;
		}

		public int AllowServerFtaTurnOn
		{
			get;
			set;
		}

		public int LimitConcurrentLogOnSessions
		{
			get;
			set;
		}

		public int LimitConcurrentLogOnSessionsAllowedNumber
		{
			get;
			set;
		}

		/// <summary>
		/// This is the absolute limit. A percentage form with its own value, reference and allowed
		/// bandwidth is appended near the end as LimitPrinterBandwidthPercentage.
		/// </summary>
		public int LimitPrinterBandwidth
		{
			get;
			set;
		}

		public int LimitPrinterBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int UseLocalTimeOfClient
		{
			get;
			set;
		}

		public int DisableLocalTimeEstimation
		{
			get;
			set;
		}

		/// <summary>
		/// Shadowing spans two settings: ShadowOptions with Enable, Notify and Input fields, and
		/// ConfigureShadowers with allow and deny string lists.
		/// </summary>
		public int ShadowOptions
		{
			get;
			set;
		}

		public int ShadowOptionsEnable
		{
			get;
			set;
		}

		public int ShadowOptionsNotify
		{
			get;
			set;
		}

		public int ShadowOptionsInput
		{
			get;
			set;
		}

		public int ConfigureShadowers
		{
			get;
			set;
		}

		public string[] ConfigureShadowersAllowList
		{
			get;
			set;
		}

		public string[] ConfigureShadowersDenyList
		{
			get;
			set;
		}

		/// <summary>
		/// This starts the block of 19 search references for the settings above, one per setting in
		/// the same order, ending at ConfigureShadowersSearchReference. Detail fields such as the
		/// drive-type flags get no reference.
		/// </summary>
		public ulong DisableClientDriveMappingSearchReference
		{
			get;
			set;
		}

		public ulong DisableClientPrinterMappingSearchReference
		{
			get;
			set;
		}

		public ulong DisableClientLptPortMappingSearchReference
		{
			get;
			set;
		}

		public ulong DisableClientComportMappingSearchReference
		{
			get;
			set;
		}

		public ulong DisableClientClipboardMappingSearchReference
		{
			get;
			set;
		}

		public ulong DisableClientAudioMappingSearchReference
		{
			get;
			set;
		}

		public ulong DisableOemVirtualChannelsSearchReference
		{
			get;
			set;
		}

		public ulong ConnectClientDriveAtLogOnSearchReference
		{
			get;
			set;
		}

		public ulong ConnectClientPrinterAtLogOnSearchReference
		{
			get;
			set;
		}

		public ulong DefaultToMainClientPrinterSearchReference
		{
			get;
			set;
		}

		public ulong ClientSecurityRequirementSearchReference
		{
			get;
			set;
		}

		public ulong DisableAutoClientUpdateSearchReference
		{
			get;
			set;
		}

		public ulong AllowServerFtaSearchReference
		{
			get;
			set;
		}

		public ulong LimitConcurrentLogOnSessionsSearchReference
		{
			get;
			set;
		}

		public ulong LimitPrinterBandwidthSearchReference
		{
			get;
			set;
		}

		public ulong UseLocalTimeOfClientSearchReference
		{
			get;
			set;
		}

		public ulong DisableLocalTimeEstimationSearchReference
		{
			get;
			set;
		}

		public ulong ShadowOptionsSearchReference
		{
			get;
			set;
		}

		public ulong ConfigureShadowersSearchReference
		{
			get;
			set;
		}

		/// <summary>
		/// From here each setting lists its value, then its search reference, then any detail
		/// fields. The pattern repeats for the seven bandwidth settings through OverallBandwidth.
		/// </summary>
		public int ClientDriveBandwidth
		{
			get;
			set;
		}

		public ulong ClientDriveBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientDriveBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientLptBandwidth
		{
			get;
			set;
		}

		public ulong ClientLptBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientLptBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientComBandwidth
		{
			get;
			set;
		}

		public ulong ClientComBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientComBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientClipboardBandwidth
		{
			get;
			set;
		}

		public ulong ClientClipboardBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientClipboardBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientAudioBandwidth
		{
			get;
			set;
		}

		public ulong ClientAudioBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientAudioBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientOemvcBandwidth
		{
			get;
			set;
		}

		public ulong ClientOemvcBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientOemvcBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		/// <summary>
		/// This is the only bandwidth setting here with no Percentage counterpart further down.
		/// </summary>
		public int OverallBandwidth
		{
			get;
			set;
		}

		public ulong OverallBandwidthSearchReference
		{
			get;
			set;
		}

		public int OverallBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientPrintDriverToUse
		{
			get;
			set;
		}

		public ulong ClientPrintDriverToUseSearchReference
		{
			get;
			set;
		}

		public int ClientPrintDriverToUseSelection
		{
			get;
			set;
		}

		public int ClientAudioQuality
		{
			get;
			set;
		}

		public ulong ClientAudioQualitySearchReference
		{
			get;
			set;
		}

		public int ClientAudioQualityQuality
		{
			get;
			set;
		}

		public int ClientAudioMicrophone
		{
			get;
			set;
		}

		public ulong ClientAudioMicrophoneSearchReference
		{
			get;
			set;
		}

		public int ClientAudioMicrophoneTurnOn
		{
			get;
			set;
		}

		/// <summary>
		/// This setting and the next three carry only a value and a search reference, with no
		/// detail field.
		/// </summary>
		public int PreventLogOns
		{
			get;
			set;
		}

		public ulong PreventLogOnsSearchReference
		{
			get;
			set;
		}

		public int TurnoffWallpaper
		{
			get;
			set;
		}

		public ulong TurnoffWallpaperSearchReference
		{
			get;
			set;
		}

		public int TurnoffMenuWindowAnimation
		{
			get;
			set;
		}

		public ulong TurnoffMenuWindowAnimationSearchReference
		{
			get;
			set;
		}

		public int DoNotShowWindowContentsWhileDragging
		{
			get;
			set;
		}

		public ulong DoNotShowWindowContentsWhileDraggingSearchReference
		{
			get;
			set;
		}

		public int ClientPrintingForNetworkPrinter
		{
			get;
			set;
		}

		public ulong ClientPrintingForNetworkPrinterSearchReference
		{
			get;
			set;
		}

		public int ClientPrintingForNetworkPrinterTurnOn
		{
			get;
			set;
		}

		/// <summary>
		/// More detail fields for this setting come far below: moving-image aggression,
		/// moving-image threshold enabled, moving-image threshold and heavyweight enabled. None of
		/// them has a search reference of its own.
		/// </summary>
		public int LossyCompression
		{
			get;
			set;
		}

		public ulong LossyCompressionSearchReference
		{
			get;
			set;
		}

		public int LossyCompressionLevel
		{
			get;
			set;
		}

		public int LossyCompressionThresholdEnabled
		{
			get;
			set;
		}

		public int LossyCompressionThreshold
		{
			get;
			set;
		}

		/// <summary>
		/// This has the same shape as the worker-group preference setting in ImaPolicyBody: a
		/// value, a reference and a string list, here of zones.
		/// </summary>
		public int ZonePreferenceAndFailover
		{
			get;
			set;
		}

		public ulong ZonePreferenceAndFailoverSearchReference
		{
			get;
			set;
		}

		public string[] ZonePreferenceAndFailoverZonesList
		{
			get;
			set;
		}

		/// <summary>
		/// DisablePWMgr has no detail field, while PWMgrServer below adds a string array of
		/// servers.
		/// </summary>
		public int DisablePWMgr
		{
			get;
			set;
		}

		public ulong DisablePWMgrSearchReference
		{
			get;
			set;
		}

		public int PWMgrServer
		{
			get;
			set;
		}

		public ulong PWMgrServerSearchReference
		{
			get;
			set;
		}

		public string[] PWMgrServerServer
		{
			get;
			set;
		}

		public int LegacyClientPrinters
		{
			get;
			set;
		}

		public ulong LegacyClientPrintersSearchReference
		{
			get;
			set;
		}

		public int LegacyClientPrintersTurnOn
		{
			get;
			set;
		}

		public int ModifiedPrinterProperties
		{
			get;
			set;
		}

		public ulong ModifiedPrinterPropertiesSearchReference
		{
			get;
			set;
		}

		public int ModifiedPrinterPropertiesWriteMethod
		{
			get;
			set;
		}

		public int PrintDriverAutoInstall
		{
			get;
			set;
		}

		public ulong PrintDriverAutoInstallSearchReference
		{
			get;
			set;
		}

		public int PrintDriverAutoInstallTurnOn
		{
			get;
			set;
		}

		/// <summary>
		/// Of the Cdm settings, read-ahead and async writes have only a value and a reference,
		/// while directory caching adds a timeout.
		/// </summary>
		public int CdmDiskReadAhead
		{
			get;
			set;
		}

		public ulong CdmDiskReadAheadSearchReference
		{
			get;
			set;
		}

		public int CdmAsyncWrites
		{
			get;
			set;
		}

		public ulong CdmAsyncWritesSearchReference
		{
			get;
			set;
		}

		public int CdmDirectoryCaching
		{
			get;
			set;
		}

		public ulong CdmDirectoryCachingSearchReference
		{
			get;
			set;
		}

		public int CdmDirectoryCachingTimeout
		{
			get;
			set;
		}

		public int PdaDevices
		{
			get;
			set;
		}

		public ulong PdaDevicesSearchReference
		{
			get;
			set;
		}

		/// <summary>
		/// This setting carries two detail fields, an enabled flag and a compression level. The
		/// Twain bandwidth limit follows as a separate setting.
		/// </summary>
		public int TwainRedirection
		{
			get;
			set;
		}

		public ulong TwainRedirectionSearchReference
		{
			get;
			set;
		}

		public int TwainRedirectionEnabled
		{
			get;
			set;
		}

		public int TwainRedirectionCompressionLevel
		{
			get;
			set;
		}

		public int ClientTwainBandwidth
		{
			get;
			set;
		}

		public ulong ClientTwainBandwidthSearchReference
		{
			get;
			set;
		}

		public int ClientTwainBandwidthAllowedBandwidth
		{
			get;
			set;
		}

		/// <summary>
		/// These detail fields belong to DefaultToMainClientPrinter and are appended after the
		/// inline-reference block, with no reference of their own.
		/// </summary>
		public string[] DefaultToMainClientPrinterPrinters
		{
			get;
			set;
		}

		public string DefaultToMainClientPrinterNetworkDefault
		{
			get;
			set;
		}

		/// <summary>
		/// These are the same three fields as in ImaPolicyBody.
		/// </summary>
		public int StreamedAppDelivery
		{
			get;
			set;
		}

		public ulong StreamedAppDeliverySearchReference
		{
			get;
			set;
		}

		public int StreamedAppDeliveryDeliveryOption
		{
			get;
			set;
		}

		public int LossyCompressionMovingImageAggression
		{
			get;
			set;
		}

		public int LossyCompressionMovingImageThresholdEnabled
		{
			get;
			set;
		}

		public int LossyCompressionMovingImageThreshold
		{
			get;
			set;
		}

		public int LossyCompressionHeavyweightEnabled
		{
			get;
			set;
		}

		public int DisableSpecialFolderRedirection
		{
			get;
			set;
		}

		public ulong DisableSpecialFolderRedirectionSearchReference
		{
			get;
			set;
		}

		/// <summary>
		/// This starts eight percentage settings, one for each bandwidth limit except
		/// OverallBandwidth. Each is laid out as a value, a search reference and an
		/// AllowedBandwidth.
		/// </summary>
		public int LimitPrinterBandwidthPercentage
		{
			get;
			set;
		}

		public ulong LimitPrinterBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int LimitPrinterBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientDriveBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientDriveBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientDriveBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientLptBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientLptBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientLptBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientComBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientComBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientComBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientClipboardBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientClipboardBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientClipboardBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientAudioBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientAudioBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientAudioBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientOemvcBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientOemvcBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientOemvcBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		public int ClientTwainBandwidthPercentage
		{
			get;
			set;
		}

		public ulong ClientTwainBandwidthPercentageSearchReference
		{
			get;
			set;
		}

		public int ClientTwainBandwidthPercentageAllowedBandwidth
		{
			get;
			set;
		}

		/// <summary>
		/// This is the last setting, and its detail is a single int, AllowedShares, rather than a
		/// list.
		/// </summary>
		public int Shares
		{
			get;
			set;
		}

		public ulong SharesSearchReference
		{
			get;
			set;
		}

		public int SharesAllowedShares
		{
			get;
			set;
		}
		#endregion
	}
}

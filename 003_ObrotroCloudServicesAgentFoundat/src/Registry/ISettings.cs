using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Registry.AgentWatchDog;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// Identifies the block of stored settings a value belongs to; one section per agent component
    /// listed here.
    /// </summary>
    public enum SettingSection
    {
        AgentFoundation,
        AgentAdministration,
        AgentDiscovery,
        AgentLogger,
        AgentWatchDog,
        WebRelayAgent,
        Helper
    }

    /// <summary>
    /// Keys for stored name values; the members are used as key names, so renaming one changes the
    /// key that is read.
    /// </summary>
    public enum SettingNames
    {
        Fqdn,
        Ip
    }

    /// <summary>
    /// Read-only members are configuration the agent consumes; members with a setter are state the
    /// agent writes back, such as upload timestamps and encrypted material.
    /// </summary>
    public interface ISettings
    {
        // Authentication
        ulong AllowedPercentageAboveMaxLogSpace { get; }
        string AuthenticationServiceKey { get; }
        /// <summary>
        /// Holds the private key only in encrypted form; callers decrypt it before use.
        /// </summary>
        string EncryptedAuthenticationPrivateKey { get; set; }
        string EncryptedSerializedSettings { get; set; }
        string ServiceKeySigningAlgorithm { get; }

        // Logging
        string ArchiveFileLocation { get; }
        uint CloudManagerLoopWaitInSeconds { get; }
        string CustomerName { get; }
        string ServiceProfileName { get; set; }
        string EdgeServerId { get; }
        string InstallLogsFileLocation { get; }
        /// <summary>
        /// A count of uploads in a row, kept next to the timestamp so it can be reset when the
        /// timestamp changes.
        /// </summary>
        int LastInstallLogUploadedConsecutive { get; set; }
        /// <summary>
        /// Unsigned timestamp, so a value of zero reads as never uploaded rather than a negative
        /// sentinel.
        /// </summary>
        ulong LastAutoUpdaterLogUploadedTimeStamp { get; set; }
        ulong LastInstallLogUploadedTimeStamp { get; set; }
        string LogFileLocation { get; }
        uint LogLinesBufferSize { get; }
        uint LogProcessingChunk { get; }
        string[] LogTraceProviders { get; }
        // Will be used to take up the logging traces 
        string[] SerilogProviders { get; }
        ulong MaximumSecondsBeforeUploadable { get; }
        ulong MaximumLogFileSizeBytes { get; }
        /// <summary>
        /// Measured in megabytes as a double, while the per-file limit above is in bytes; convert
        /// units before comparing the two.
        /// </summary>
        double MaximumLogSpaceMegabytes { get; }
        uint MaxSecondsWithoutAccessingLowPriorityQueue { get; }
        double MinimumFreeSpaceMegabytes { get; }
        uint MinimumSecondsInLogMessageFrame { get; }
        string PluginLogFileLocation { get; }

        // Url formats
        string RegisteredServiceName { get; }
		/// <summary>
		/// The address formats are format strings that get filled in later, so their placeholders
		/// must match the arguments supplied by callers.
		/// </summary>
		string ServiceAddressFormat { get; set; }
        string ServiceAddressFormatGlobal { get; set; }
        string BranchIntegrationServiceAddressFormat { get; set; }
        string[] BranchIntegrationServices { get; }
		/// <summary>
		/// Chooses between the global address format and the regular one.
		/// </summary>
		bool EnableGlobalMessagingUrl { get; set; }

        // GALNOZO 
        string AnalyticsTrackingId { get; }
        string DownloadUrl { get; }

        string CustomerOrgId { get; }

        // General
        int AgentHubPollingInterval { get; }
        bool Configured { get; }
        bool DisableAutoReboot { get; }

        bool DisableHealthDataCollectionCheck { get; }

        int HealthDataCollectorMaxFileSizeInMb { get; }

        int PerformanceCounterIntervalInSeconds { get; }
        string ResourceLocationId { get; }

        bool InMaintenance { get; set; }

        bool ImmediateUpgrade { get; set; }

        // Auto Update Common Settings
        int AutoUpdaterStartDelay { get; }
        int AutoUpdaterRunFrequency { get; }
        int AutoUpdaterRetryLimit { get; }

        // Auto Update Logger Settings
        int AutoUpdaterLoggerStartDelay { get; }
        int AutoUpdaterLoggerRunFrequency { get; }
        int AutoUpdaterLoggerRetryLimit { get; }

        // This registry entry is updated by mex when it finishes parsing the usb bundle 
        int AutoUpdaterLoggerSuccessfulFlag { get; set; }

        // Recovery msi 
        int RecoveryMsiTaskStartDelay { get; }
        int RecoveryMsiTaskRunFrequency { get; }
        string RecoveryMsiFolderLocation { get; }

        //a timeout value to set for the NetBiosQuery. 
        int NetBiosQueryTimeout { get; }

        // This value defines a cutoff for the clouddiscoveryagent to stop post deepbundle. This is essential because generally deep bundle 
        // post push should be small. But at times the data can be huge and in that case it might not be viable going forward. From testing what we found that trying to do a large post
        // causes the agent to consume memory upto the limit. This becomes instable of source services across multiple components restart to recover the agent. To prevent this from happening 
        // this registry setting with an associated value can be set. In case of minimum payload this is not required however a value below will be picked up my default.
        // a very low value has been defined as the maximum limit for this setting.
        uint MaximumIntakeFileSize { get; }

        bool DisableDeepBundleCheck { get; }

        /// <summary>
        /// Configurations for Agent WatchDog service.
        /// </summary>
        uint AgentWatchDogCheckInterval { get; }
        bool AgentWatchDogDiagnosticsCheckEnabled { get; }
        /// <summary>
        /// Selects which diagnostics the watchdog collects when the diagnostics check is enabled.
        /// </summary>
        DiagnosticsDataType AgentWatchDogDiagnosticsDataType { get; }

        /// <summary>
        /// Extra random delay added before reconnecting so many agents do not reconnect at the same
        /// moment.
        /// </summary>
        int ReconnectExtraJitterInSeconds { get; }
    }
}

using System;
using System.IO;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

// This file uses formatting which is incompatible with xmldoc due to the number of lines.
// Suppress formatting issues as the descriptions are important.
#pragma warning disable SA0001 // XML comment analysis is disabled due to project configuration

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// A DPAPI protected mechanism to retrieve settings.
    /// 
    /// The DPAPI encryption/description requires the client to be running as System / Admin.
    /// </summary>
    public class Settings : ISettings
    {
        /// <summary>
        /// Registry paths for each component. Some end in a backslash, and all are passed to
        /// DataAccess exactly as written.
        /// </summary>
        private const string FoundationRegistryKey = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation";
        private const string AgentAdministrationRegistryKey = @"SOFTWARE\Obrotro\CloudServices\AgentAdministration";
        private const string AgentDiscoveryRegistryKey = @"SOFTWARE\Obrotro\CloudServices\AgentDiscovery\";
        private const string AgentLoggerRegistryKey = @"SOFTWARE\Obrotro\CloudServices\AgentLogger\";
        private const string AgentWatchDogRegistryKey = @"SOFTWARE\Obrotro\CloudServices\AgentWatchDog\";

        /// <summary>
        /// This class keeps no copy of any value. Every read and write goes through DataAccess.
        /// </summary>
        private readonly IDataAccess _dataAccess;

        /// <summary>
        /// Both arguments may be null and are handed to DataAccess unchanged.
        /// </summary>
        public Settings(ILogContext logContext = null, IRegistry registry = null)
        {
            _dataAccess = new DataAccess(logContext, registry);
        }

        // This setting allows a user to allow logging above the maximum for a limited amount of time
        // before uploading
        public ulong AllowedPercentageAboveMaxLogSpace
        {
            get
            {
                // 20 means 20 percent. With the default 500 MB log space, logging may reach 600 MB
                // before uploading. The type allows values above 100.
                return _dataAccess.GetRegistryValue<ulong>(AgentAdministrationRegistryKey, "AllowedPercentageAboveMaxLogSpace", 20);
            }
        }

        /// <summary>
        ///     Path location of Log archive files.
        /// </summary>
        public string ArchiveFileLocation
        {
            get
            {
                // The default sits under CommonApplicationData, typically
                // C:\ProgramData\Obrotro\WorkspaceCloud\Archive.
                return _dataAccess.GetRegistryValue<string>(AgentAdministrationRegistryKey, "ArchiveFileLocation",
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\Archive"));
            }
        }

        /// <summary>
        ///     The optional Service key used to register the Site with an alternative provider.
        /// </summary>
        public string AuthenticationServiceKey
        {
            //The service key is used for the AgentToServiceApiClientCertificateAuthenticated class where we set the BaseScope for registering with an alternate service
            get
            {
                // Defaults to empty. Of the string settings, only ServiceProfileName uses a null
                // default.
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "AuthenticationServiceKey", String.Empty);
            }
        }

        /// <summary>
        ///     The encrypted authentication signing key used for access tokens.
        /// </summary>
        public string EncryptedAuthenticationPrivateKey
        {
            get
            {
                // Holds the ciphertext that SecureSettings writes. Any text stored here is later
                // passed to decryption as it is.
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "EncryptedAuthenticationPrivateKey", String.Empty);
            }
            set
            {
                // Writing here directly does not touch a SecureSettings instance's cache. An
                // instance that has already read the key keeps returning the earlier plaintext.
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "EncryptedAuthenticationPrivateKey", value);
            }
        }

        /// <summary>
        ///     The encrypted settings that the Settings class stores.
        /// </summary>
        public string EncryptedSerializedSettings
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "EncryptedSerializedSettings", String.Empty);
            }
            set
            {
                // The same cache rule applies as for EncryptedAuthenticationPrivateKey.
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "EncryptedSerializedSettings", value);
            }
        }

        /// <summary>
        ///     The authentication service key algorithm stored in the registry
        /// </summary>
        public string ServiceKeySigningAlgorithm
        {
            //The service key SigningAlgorithm is used for the AgentToServiceApiClientCertificateAuthenticated class where we need to inform the STS (Identity Provider)
            //that the sites key is not RSA2048 but rather ecc256
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "ServiceKeySigningAlgorithm", String.Empty);
            }
        }

        /// <summary>
        ///     The number of seconds between cloud update requests.
        /// </summary>
        public uint CloudManagerLoopWaitInSeconds
        {
            get
            {
                return _dataAccess.GetRegistryValue<uint>(AgentAdministrationRegistryKey, "CloudManagerLoopWaitInSeconds", 1);
            }
        }

        public string CustomerName
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "CustomerName", String.Empty);
            }
        }

        /// <summary>
        ///     A separate cache directory is registered for each service that is activate
        /// </summary>
        public string ServiceProfileName
        {
            get
            {
                // Unlike the other strings, the default is null, so an unset value can be told
                // apart from an empty one.
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "ServiceProfileName", null);
            }
            set
            {
                // Null is stored as empty, so after clearing, the getter returns empty rather than
                // null.
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "ServiceProfileName", value ?? String.Empty);
            }
        }

        /// <summary>
        ///     Edge server registration Id used for Connectors
        /// </summary>
        public string EdgeServerId
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "EdgeServerId", String.Empty);
            }
        }

        /// <summary>
        ///     The file path into which to store log files.
        ///     When using an agent admin, this is set by the agent admin.
        /// </summary>
        public string InstallLogsFileLocation
        {
            get
            {
                // The default sits under CommonApplicationData, in a folder separate from Logs.
                return _dataAccess.GetRegistryValue<string>(AgentAdministrationRegistryKey, "InstallLogsFileLocation",
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\InstallLogs"));
            }
        }

        /// <summary>
        ///     Consecutive number of last uploaded installation log
        /// </summary>
        public int LastInstallLogUploadedConsecutive
        {
            get
            {
                // Int32.MinValue marks that no count was ever stored, which keeps it distinct from
                // a stored 0.
                return _dataAccess.GetRegistryValue<int>(FoundationRegistryKey, "LastInstallLogUploadedConsecutive", Int32.MinValue);
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "LastInstallLogUploadedConsecutive", value);
            }
        }

        /// <summary>
        ///     Epoch time (number of milliseconds since 1970) of the last upload of an installation log
        /// </summary>
        public ulong LastInstallLogUploadedTimeStamp
        {
            get
            {
                // Milliseconds since 1970, where 0 means never uploaded. For example, 90 seconds
                // after the epoch is stored as 90000.
                return _dataAccess.GetRegistryValue<ulong>(FoundationRegistryKey, "LastInstallLogUploadedTimeStamp", 0);
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "LastInstallLogUploadedTimeStamp", value);
            }
        }

        /// <summary>
        ///     Epoch time (number of milliseconds since 1970) of the last upload of an auto updater log
        /// </summary>
        public ulong LastAutoUpdaterLogUploadedTimeStamp
        {
            get
            {
                // Uses the same millisecond unit and the same meaning of 0 as the installation log
                // timestamp.
                return _dataAccess.GetRegistryValue<ulong>(FoundationRegistryKey, "LastAutoUpdaterLogUploadedTimeStamp", 0);
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "LastAutoUpdaterLogUploadedTimeStamp", value);
            }
        }

        /// <summary>
        ///     The file path into which to store log files.
        ///     When using an agent admin, this is set by the agent admin.
        /// </summary>
        public string LogFileLocation
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(AgentAdministrationRegistryKey, "LogFileLocation",
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\Logs"));
            }
        }

        /// <summary>
        ///     The number of log lines that can be stored in memory by the logging manager.
        /// </summary>
        public uint LogLinesBufferSize
        {
            get
            {
                // 50000 lines are held in memory. With LogProcessingChunk at its default of 100, a
                // full buffer takes 500 chunks to process.
                return _dataAccess.GetRegistryValue<uint>(AgentAdministrationRegistryKey, "LogLinesBufferSize", 50000);
            }
        }

        /// <summary>
        ///     The number of log lines to handle each time processing is in an effect.
        /// </summary>
        public uint LogProcessingChunk
        {
            get
            {
                return _dataAccess.GetRegistryValue<uint>(AgentAdministrationRegistryKey, "LogProcessingChunk", 100);
            }
        }

        /// <summary>
        ///     An array of ETW providers which the hosting process should listen to.
        /// </summary>
        public string[] LogTraceProviders
        {
            get
            {
                // A semicolon-separated list. A blank or whitespace value returns null, not an
                // empty array, so callers must check for null.
                var logTraceProviders = _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "LogTraceProviders", String.Empty);

                if (String.IsNullOrWhiteSpace(logTraceProviders))
                {
                    return null;
                }

                // Empty entries are dropped, but entries are not trimmed. For example, "A;;B; C"
                // yields "A", "B" and " C".
                return logTraceProviders.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        ///     An array of Serilog providers which the hosting process should listen to.
        /// </summary>
        public string[] SerilogProviders
        {
            get
            {
                var serilogProviders = _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "SerilogProviders", String.Empty);

                if (String.IsNullOrWhiteSpace(serilogProviders))
                {
                    return null;
                }

                // Parsed the same way as LogTraceProviders, including the null result and the
                // untrimmed entries.
                return serilogProviders.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        ///     The maximum amount of time after which processed logs may be uploaded.
        ///     When set at 0, logs dont flush on time.
        /// </summary>
        public ulong MaximumSecondsBeforeUploadable
        {
            get
            {
                // 0 turns off time-based flushing. The default of 60 lets processed logs become
                // uploadable after one minute.
                return _dataAccess.GetRegistryValue<ulong>(AgentAdministrationRegistryKey, "MaximumSecondsBeforeUploadable", 60);
            }
        }

        /// <summary>
        ///     Maximum Log file size before a new Log file is created
        /// </summary>
        public ulong MaximumLogFileSizeBytes
        {
            get
            {
                // 204800 bytes is 200 KiB per file before a new file starts.
                return _dataAccess.GetRegistryValue<ulong>(AgentAdministrationRegistryKey, "MaximumLogFileSizeBytes", 204800);
            }
        }

        /// <summary>
        ///     Maximum allotted space for log files on the system
        /// </summary>
        public double MaximumLogSpaceMegabytes
        {
            get
            {
                // Read as an int and widened to double, so the result is always a whole number of
                // megabytes.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "MaximumLogSpaceMegabytes", 500);
            }
        }

        /// <summary>
        ///     The maximum amount of time before the low priority queue must be accessed.
        /// </summary>
        public uint MaxSecondsWithoutAccessingLowPriorityQueue
        {
            get
            {
                return _dataAccess.GetRegistryValue<uint>(AgentAdministrationRegistryKey, "MaxSecondsWithoutAccessingLowPriorityQueue", 60);
            }
        }

        /// <summary>
        ///     The minimum required space for the logs.
        /// </summary>
        public double MinimumFreeSpaceMegabytes
        {
            get
            {
                // Read as an int and widened to double, the same as MaximumLogSpaceMegabytes.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "MinimumFreeSpaceMegabytes", 512);
            }
        }

        /// <summary>
        ///     The minimum amount of time to capture log messages.
        /// </summary>
        public uint MinimumSecondsInLogMessageFrame
        {
            get
            {
                return _dataAccess.GetRegistryValue<uint>(AgentAdministrationRegistryKey, "MinimumSecondsInLogMessageFrame", 30);
            }
        }

        /// <summary>
        ///     The file path into which to store log files.
        ///     When using an agent admin, this is set by the agent admin.
        /// </summary>
        public string PluginLogFileLocation
        {
            get
            {
                // The default is a Plugins folder beneath the default log folder. It does not move
                // when LogFileLocation is overridden.
                return _dataAccess.GetRegistryValue<string>(AgentAdministrationRegistryKey, "PluginLogFileLocation",
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\Logs\Plugins"));
            }
        }
        /// <summary>
        ///     The registered service name unique to the customer's server.
        /// </summary>
        public string RegisteredServiceName
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "RegisteredServiceName", String.Empty);
            }
        }

        /// <summary>
        ///     The optional service address for the service channel used to register the Site with an alternative Service.
        /// </summary>
        public string ServiceAddressFormat
        {
            get
            {
                // Empty, not null, when unset.
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "ServiceAddressFormat", String.Empty);
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "ServiceAddressFormat", value);
            }
        }

        /// <summary>
        ///     The service address for the service channel used to register the Site with Production Service.
        /// </summary>
        public string ServiceAddressFormatGlobal
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "ServiceAddressFormatGlobal", String.Empty);
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "ServiceAddressFormatGlobal", value);
            }
        }

        /// <summary>
        ///     The service address for the Branch Integration Platform
        /// </summary>
        public string BranchIntegrationServiceAddressFormat
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "BranchIntegrationServiceAddressFormat",
                    String.Empty);
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "BranchIntegrationServiceAddressFormat", value);
            }
        }

        /// <summary>
        ///     An array of services which support the Branch Integration Platform architecture.
        /// </summary>
        public string[] BranchIntegrationServices
        {
            get
            {
                var branchIntegrationServices = _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "BranchIntegrationServices", String.Empty);

                if (String.IsNullOrWhiteSpace(branchIntegrationServices))
                {
                    return null;
                }

                // Parsed the same way as LogTraceProviders. A blank value gives null, and entries
                // are not trimmed.
                return branchIntegrationServices.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        ///     If enabled the offline Url should be cached and presented globally for the media.
        /// </summary>
        public bool EnableGlobalMessagingUrl
        {
            get
            {
                // Only exactly 1 reads as true, so stored values such as 2 or -1 read as false.
                // The setter writes 1 or 0.
                return _dataAccess.GetRegistryValue<int>(FoundationRegistryKey, "EnableGlobalMessagingUrl", 0) == 1;
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "EnableGlobalMessagingUrl", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Returns the Analytics Tracking ID from the registry
        /// </summary>
        public string AnalyticsTrackingId
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "AnalyticsTrackingId", String.Empty);
            }
        }
        /// <summary>
        ///     Returns the DownloadUrlPath where the agent installers can be located
        /// </summary>
        public string DownloadUrl
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "DownloadUrl", String.Empty);
            }
        }
        public string CustomerOrgId
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "CustomerOrgId", string.Empty);
            }
        }

        public int AgentHubPollingInterval
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey,
            "AgentHubPollingInterval", 300000);
            }
        }

        /// <summary>
        ///     Tells the system that the agents have been configured, so that it no longer goes through auto configuration.
        /// </summary>
        public bool Configured
        {
            get
            {
                // Only a stored 1 counts as true, the same rule as EnableGlobalMessagingUrl.
                return _dataAccess.GetRegistryValue<int>(FoundationRegistryKey, "Configured", 0) == 1;
            }
        }

        /// <summary>
        ///    Registry setting to disable agent auto reboot
        /// </summary>
        public bool DisableAutoReboot
        {
            get
            {
                // Only a stored 1 disables auto reboot.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "DisableAutoReboot", 0) == 1;
            }
        }

        /// <summary>
        ///     Registry setting to disable health data collection request
        /// </summary>
        public bool DisableHealthDataCollectionCheck
        {
            get
            {
                // Only a stored 1 disables the check.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "DisableHealthDataCollectionCheck", 0) == 1;
            }
        }

        /// <summary>
        ///     Size of max file for health message from Health Data Collector
        /// </summary>
        public int HealthDataCollectorMaxFileSizeInMb
        {
            get
            {
                // The default is 1 MB per file.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "HealthDataCollectorMaxFileSizeInMb", 1);
            }
        }

        /// <summary>
        ///     The number of seconds between performance counter samples.
        /// </summary>
        public int PerformanceCounterIntervalInSeconds
        {
            get
            {
                // The default of 5 gives one sample every 5 seconds, which is 12 per minute.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "PerformanceCounterIntervalInSeconds", 5);
            }
        }

        /// <summary>
        /// To increase agent recovery coverage and quickly fix any HealthStatus from "reconnecting" to "close" for those failed cases
        /// on agent non-deterministically unsubscribe the AgentServiceRequest topic so cloud won't push the event
        /// Yet to avoid the corner case of IntegrationAgent never "reconnect", add a random jitter based on the existed
        /// AgentWatchDogCheckInterval (i.e. 1hr before), i.e. making the re-subscribe interval a random integer in
        /// (AgentWatchDogCheckInterval, AgentWatchDogCheckInterval * 2)
        /// </summary>
        public int ReconnectExtraJitterInSeconds
        {
            get
            {
                // Read from the AgentWatchDog key, not from AgentAdministration.
                return _dataAccess.GetRegistryValue<int>(AgentWatchDogRegistryKey, "ReconnectExtraJitterInSeconds", 60);
            }
        }

        public uint AgentWatchDogCheckInterval
        {
            get
            {
                // 3600 seconds is one hour.
                return _dataAccess.GetRegistryValue<uint>(AgentWatchDogRegistryKey, "AgentWatchDogCheckInterval", 3600);
            }
        }
        public bool AgentWatchDogDiagnosticsCheckEnabled
        {
            get
            {
                // Read as bool, unlike the other flags that compare an int with 1. How a stored
                // number becomes a bool is left to DataAccess.
                return _dataAccess.GetRegistryValue<bool>(AgentWatchDogRegistryKey, "AgentWatchDogDiagnosticsCheckEnabled", true);
            }
        }
        public AgentWatchDog.DiagnosticsDataType AgentWatchDogDiagnosticsDataType
        {
            get
            {
                // The default is the name of All, so a missing value parses to All.
                string diagnosticsDataTypeString = _dataAccess.GetRegistryValue<string>(AgentWatchDogRegistryKey, "AgentWatchDogDiagnosticsDataType", AgentWatchDog.DiagnosticsDataType.All.ToString());

                AgentWatchDog.DiagnosticsDataType parsedDataType;
                // Parsing ignores case. TryParse also accepts digit strings such as "99" and
                // comma-separated lists of names, and both can produce a value that matches no
                // named member. IsDefined sends those values to All as well.
                if (!Enum.TryParse<AgentWatchDog.DiagnosticsDataType>(diagnosticsDataTypeString, true, out parsedDataType)
                    || !Enum.IsDefined(typeof(AgentWatchDog.DiagnosticsDataType), parsedDataType))
                {
                    parsedDataType = AgentWatchDog.DiagnosticsDataType.All;
                }

                return parsedDataType;
            }
        }

        /// <summary>
        ///     The Resource Location Provisioned to this machine from HUB
        /// </summary>
        public string ResourceLocationId
        {
            get
            {
                return _dataAccess.GetRegistryValue<string>(FoundationRegistryKey, "ResourceLocationId", String.Empty);
            }
        }

        /// <summary>
        ///     If enable, the maintenance mode is on
        /// </summary>
        public bool InMaintenance
        {
            get
            {
                // Only a stored 1 means maintenance mode is on.
                return _dataAccess.GetRegistryValue<int>(FoundationRegistryKey, "InMaintenance", 0) == 1;
            }
            set
            {
                // The setter writes 1 or 0 to match the getter's test.
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "InMaintenance", value ? 1 : 0);
            }
        }
        public bool ImmediateUpgrade
        {
            get
            {
                // Only a stored 1 counts as true, and the setter writes 1 or 0.
                return _dataAccess.GetRegistryValue<int>(FoundationRegistryKey, "ImmediateUpgrade", 0) == 1;
            }
            set
            {
                _dataAccess.SetRegistryValue(FoundationRegistryKey, "ImmediateUpgrade", value ? 1 : 0);
            }
        }
        public int AutoUpdaterStartDelay
        {
            get
            {
                // The auto updater defaults are a start delay of 1, a run frequency of 5 and a
                // retry limit of 10. The logger settings below use the same defaults.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterStartDelay", 1);
            }
        }
        public int AutoUpdaterRunFrequency
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterRunFrequency", 5);
            }
        }
        public int AutoUpdaterRetryLimit
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterRetryLimit", 10);
            }
        }
        public int AutoUpdaterLoggerStartDelay
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterLoggerStartDelay", 1);
            }
        }
        public int AutoUpdaterLoggerRunFrequency
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterLoggerRunFrequency", 5);
            }
        }
        public int AutoUpdaterLoggerRetryLimit
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterLoggerRetryLimit", 10);
            }
        }
        public int AutoUpdaterLoggerSuccessfulFlag
        {
            get
            {
                // Returns 0 when the flag was never set. This is the only AgentAdministration
                // value this class writes.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "AutoUpdaterLoggerSuccessfulFlag", 0);
            }
            set
            {
                _dataAccess.SetRegistryValue(AgentAdministrationRegistryKey, "AutoUpdaterLoggerSuccessfulFlag", value);
            }
        }
        
        public int RecoveryMsiTaskStartDelay
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "RecoveryMsiTaskStartDelay", 120);
            }
        }
        public int RecoveryMsiTaskRunFrequency
        {
            get
            {
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "RecoveryMsiTaskRunFrequency", 5);
            }
        }
        public string RecoveryMsiFolderLocation
        {
            get
            {
                // ProgramFiles resolves to the Program Files (x86) folder when the process runs as
                // 32-bit.
                return _dataAccess.GetRegistryValue<string>(AgentAdministrationRegistryKey, "RecoveryMsiFolderLocation", 
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Obrotro\CloudServices\RecoveryMsi"));
            }
        }

        public int NetBiosQueryTimeout
        {
            get
            {
                // This is the only value read from the AgentDiscovery key.
                return _dataAccess.GetRegistryValue<int>(AgentDiscoveryRegistryKey, "NetBiosQueryTimeout", 10);
            }
        }

        /// <summary>
        ///     Maximum uploaded log file size after combining log events of a binary file
        /// </summary>
        public uint MaximumIntakeFileSize
        {
            get
            {
                // 10485760 bytes is 10 MiB. This is the only value read from the AgentLogger key.
                return _dataAccess.GetRegistryValue<uint>(AgentLoggerRegistryKey, "MaximumIntakeFileSize", 10485760);
            }
        }

        public bool DisableDeepBundleCheck
        {
            get 
            {
                // Only a stored 1 disables the deep bundle check.
                return _dataAccess.GetRegistryValue<int>(AgentAdministrationRegistryKey, "DisableDeepBundleCheck", 0) == 1;
            }
        }
    }
}

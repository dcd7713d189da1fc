/*
 * Holds a snapshot of farm-wide settings keyed by farm name. Almost every setting is nullable, so
 * null means the value was not supplied, not false or zero. Only FarmName comes from the public
 * constructor; every other member has an internal setter and is filled inside the assembly.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAFarmConfiguration
    {
        #region Constructor(s)

        internal XAFarmConfiguration()
        {
        }


        /// <summary>
        /// Null or empty names throw ArgumentNullException. Unlike the colon-separated types, the
        /// whole string is taken as the name with no splitting or parsing, so text containing ':'
        /// is kept as given.
        /// </summary>
        public XAFarmConfiguration(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            FarmName = str;
        }
        #endregion

        #region Public Instance Properties

        public string FarmName { get; internal set; }
        /// <summary>
        /// Settings are grouped by feature prefix, such as ConnectionLimits, Hmr or ConfigLog.
        /// Members of a group are independent, so ConnectionLimitsMaximumPerUser may hold a value
        /// while ConnectionAccessControls is null.
        /// </summary>
        public ConnectionAccessControls? ConnectionAccessControls { get; internal set; }
        public int? ConnectionLimitsMaximumPerUser { get; internal set; }
        public bool? ConnectionLimitsEnforceAdministrators { get; internal set; }
        public bool? ConnectionLimitsLogOverLimits { get; internal set; }
        public bool? HmrEnabled { get; internal set; }
        /// <summary>
        /// No range check is made, so a percentage below 0 or above 100 is stored as given.
        /// </summary>
        public int? HmrMaximumServerPercent { get; internal set; }
        public bool? ConfigLogEnabled { get; internal set; }
        public bool? ConfigLogChangesWhileDisconnectedAllowed { get; internal set; }
        public bool? ConfigLogCredentialsOnClearLogRequired { get; internal set; }
        /// <summary>
        /// The log database is described by type, authentication mode, connection string and user
        /// name. Nothing in this class opens, validates or combines them.
        /// </summary>
        public DatabaseType? ConfigLogDatabaseType { get; internal set; }
        public AuthenticationMode? ConfigLogDatabaseAuthenticationMode { get; internal set; }
        public string ConfigLogDatabaseConnectionString { get; internal set; }
        public string ConfigLogDatabaseUserName { get; internal set; }
        public bool? MemoryOptimizationEnabled { get; internal set; }
        /// <summary>
        /// The schedule is spread over a type, a day of week, a day of month and a time kept as a
        /// string. Which day field applies is not enforced here, and the time text is never parsed.
        /// </summary>
        public OptimizationScheduleType? MemoryOptimizationScheduleType { get; internal set; }
        public DayOfWeek? MemoryOptimizationScheduleDayOfWeek { get; internal set; }
        public int? MemoryOptimizationScheduleDayOfMonth { get; internal set; }
        public string MemoryOptimizationScheduleTime { get; internal set; }
        public bool? MemoryOptimizationLocalSystemAccountUsed { get; internal set; }
        public string MemoryOptimizationUser { get; internal set; }
        /// <summary>
        /// Array members such as this one, the virtual IP process lists and OfflineAccounts start
        /// as null rather than empty. The getter hands out the stored array itself, so a caller can
        /// change its elements.
        /// </summary>
        public string[] MemoryOptimizationExcludedApplications { get; internal set; }
        public CpuManagementLevel? CpuManagementLevel { get; internal set; }
        public bool? RespondDataCollectors { get; internal set; }
        public bool? RespondRasServers { get; internal set; }
        public bool? ClientLocalTimeEnabled { get; internal set; }
        public bool? ClientLocalTimeEstimationEnabled { get; internal set; }
        public bool? DnsAddressResolution { get; internal set; }
        public string NdsPreferredTree { get; internal set; }
        public bool? EnhancedIconEnabled { get; internal set; }
        public bool? ShadowPoliciesMerge { get; internal set; }
        public bool? SessionReliabilityEnabled { get; internal set; }
        /// <summary>
        /// Port and timeout are plain int? values with no range check, so out-of-range numbers are
        /// kept as given.
        /// </summary>
        public int? SessionReliabilityPort { get; internal set; }
        public int? SessionReliabilityTimeout { get; internal set; }
        public bool? StreamingLogEvents { get; internal set; }
        public bool? StreamingTrustClient { get; internal set; }
        public bool? RestartSendMessage { get; internal set; }
        /// <summary>
        /// The restart wait, interval and disabled logon interval are plain integers, and this
        /// class does not fix their units.
        /// </summary>
        public int? RestartMessageWait { get; internal set; }
        public int? RestartMessageInterval { get; internal set; }
        public bool? RestartCustomMessageEnabled { get; internal set; }
        public string RestartCustomMessage { get; internal set; }
        public int? RestartDisabledLogOnsInterval { get; internal set; }
        public bool? VirtualIPLoggingEnabled { get; internal set; }
        public string[] VirtualIPProcesses { get; internal set; }
        public string[] VirtualIPLoopbackProcesses { get; internal set; }
        public bool? AcrEnabled { get; internal set; }
        public bool? AcrLogReconnections { get; internal set; }
        public bool? DisplayDiscardQueuedImages { get; internal set; }
        public bool? DisplayCacheImageForSmoothScrolling { get; internal set; }
        public int? DisplayMaximumGraphicsMemory { get; internal set; }
        public DegradationBias? DisplayDegradationBias { get; internal set; }
        public bool? DisplayNotifyUser { get; internal set; }
        public bool? KeepAliveEnabled { get; internal set; }
        public int? KeepAliveTimeout { get; internal set; }
        public string LicenseServerName { get; internal set; }
        public int? LicenseServerPortNumber { get; internal set; }
        public bool? ContentRedirectionEnabled { get; internal set; }
        public bool? RemoteConsoleEnabled { get; internal set; }
        public bool? SnmpEnabled { get; internal set; }
        public bool? SnmpLogOnEnabled { get; internal set; }
        public bool? SnmpLogOffEnabled { get; internal set; }
        public bool? SnmpDisconnectEnabled { get; internal set; }
        public bool? SnmpLimitEnabled { get; internal set; }
        public int? SnmpLimitPerServer { get; internal set; }
        public bool? BrowserAccelerationEnabled { get; internal set; }
        public bool? BrowserAccelerationCompressionEnabled { get; internal set; }
        public CompressionLevel? BrowserAccelerationCompressionLevel { get; internal set; }
        public bool? BrowserAccelerationVariableImageCompression { get; internal set; }
        public bool? FlashAccelerationEnabled { get; internal set; }
        public FlashAccelerationOption? FlashAccelerationOption { get; internal set; }
        public bool? MultimediaAccelerationEnabled { get; internal set; }
        public bool? MultimediaAccelerationDefaultBuffer { get; internal set; }
        /// <summary>
        /// A custom buffer size may be present alongside MultimediaAccelerationDefaultBuffer;
        /// nothing here makes one exclude the other.
        /// </summary>
        public int? MultimediaAccelerationCustomBuffer { get; internal set; }
        public XAAccount[] OfflineAccounts { get; internal set; }
        public int? OfflineLicensePeriod { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        /// <summary>
        /// Returns null for an instance made with the internal constructor whose FarmName was never
        /// assigned.
        /// </summary>
        public override string ToString()
        {
            return FarmName;
        }
        
        #endregion
    }
}

/*
 * Holds one server's settings, keyed by server name. Many feature groups pair a UseFarmSettings
 * flag with the server's own values; this class stores both side by side and does not decide which
 * one applies. Values are nullable and set only inside the assembly, so null means not supplied.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public class XAServerConfiguration
    {
        #region Constructor(s)

        internal XAServerConfiguration()
        {
        }


        /// <summary>
        /// The whole string becomes ServerName with no splitting or trimming. Null or empty text
        /// throws ArgumentNullException.
        /// </summary>
        public XAServerConfiguration(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            ServerName = str;
        }
        #endregion

        #region Public Instance Properties

        public string ServerName { get; internal set; }
        /// <summary>
        /// The farm flag and the group's own values are independent fields. Reading AcrEnabled
        /// alone does not tell whether the server follows the farm value.
        /// </summary>
        public bool? AcrUseFarmSettings { get; internal set; }
        public bool? AcrEnabled { get; internal set; }
        public bool? AcrLogReconnections { get; internal set; }
        public bool? BrowserUdpListener { get; internal set; }
        public bool? BrowserRespondToClientBroadcasts { get; internal set; }
        public bool? DisplayUseFarmSettings { get; internal set; }
        public bool? DisplayDiscardQueuedImages { get; internal set; }
        public bool? DisplayCacheImageForSmoothScrolling { get; internal set; }
        public int? DisplayMaximumGraphicsMemory { get; internal set; }
        public DegradationBias? DisplayDegradationBias { get; internal set; }
        public bool? DisplayNotifyUser { get; internal set; }
        public bool? KeepAliveUseFarmSettings { get; internal set; }
        public bool? KeepAliveEnabled { get; internal set; }
        public int? KeepAliveTimeout { get; internal set; }
        /// <summary>
        /// PrinterBandwidth has no farm flag and no range check, so any integer is stored as given.
        /// </summary>
        public int? PrinterBandwidth { get; internal set; }
        public bool? LicenseServerUseFarmSettings { get; internal set; }
        public string LicenseServerName { get; internal set; }
        public int? LicenseServerPortNumber { get; internal set; }
        public bool? HmrUseFarmSettings { get; internal set; }
        public bool? HmrEnabled { get; internal set; }
        public bool? CpuUseFarmSettings { get; internal set; }
        public CpuManagementLevel? CpuManagementLevel { get; internal set; }
        public bool? MemoryUseFarmSettings { get; internal set; }
        public bool? MemoryOptimizationEnabled { get; internal set; }
        public bool? ContentRedirectionUseFarmSettings { get; internal set; }
        public bool? ContentRedirectionEnabled { get; internal set; }
        public bool? RemoteConsoleUseFarmSettings { get; internal set; }
        public bool? RemoteConsoleEnabled { get; internal set; }
        /// <summary>
        /// ShadowLoggingEnabled has no UseFarmSettings partner in this class.
        /// </summary>
        public bool? ShadowLoggingEnabled { get; internal set; }
        public bool? SnmpUseFarmSettings { get; internal set; }
        public bool? SnmpEnabled { get; internal set; }
        public bool? SnmpLogOnEnabled { get; internal set; }
        public bool? SnmpLogOffEnabled { get; internal set; }
        public bool? SnmpDisconnectEnabled { get; internal set; }
        public bool? SnmpLimitEnabled { get; internal set; }
        public int? SnmpLimitPerServer { get; internal set; }
        public bool? BrowserAccelerationUseFarmSettings { get; internal set; }
        public bool? BrowserAccelerationEnabled { get; internal set; }
        public bool? BrowserAccelerationCompressionEnabled { get; internal set; }
        public CompressionLevel? BrowserAccelerationCompressionLevel { get; internal set; }
        public bool? BrowserAccelerationVariableImageCompression { get; internal set; }
        public bool? FlashAccelerationUseFarmSettings { get; internal set; }
        public bool? FlashAccelerationEnabled { get; internal set; }
        public FlashAccelerationOption? FlashAccelerationOption { get; internal set; }
        public bool? MultimediaAccelerationUseFarmSettings { get; internal set; }
        public bool? MultimediaAccelerationEnabled { get; internal set; }
        public bool? MultimediaAccelerationDefaultBuffer { get; internal set; }
        public int? MultimediaAccelerationCustomBuffer { get; internal set; }
        /// <summary>
        /// The virtual IP group's flag covers only logging. VirtualIPEnabled and
        /// VirtualIPLoopbackEnabled have no farm flag of their own.
        /// </summary>
        public bool? VirtualIPUseFarmLoggingSettings { get; internal set; }
        public bool? VirtualIPEnabled { get; internal set; }
        public bool? VirtualIPLoopbackEnabled { get; internal set; }
        public bool? VirtualIPLoggingEnabled { get; internal set; }
        /// <summary>
        /// The port is an unchecked int?, so out-of-range numbers are stored as given.
        /// </summary>
        public int? XmlServicePortNumber { get; internal set; }
        public bool? XmlServiceTrustRequests { get; internal set; }
        public bool? RestartsEnabled { get; internal set; }
        /// <summary>
        /// The restart schedule is a start time, an integer UtcOffset and an integer frequency.
        /// Their units are not stated, and nothing here combines them into a next restart time.
        /// </summary>
        public DateTime? RestartFrom { get; internal set; }
        public int? UtcOffset { get; internal set; }
        public int? RestartFrequency { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        /// <summary>
        /// Returns null for an instance made with the internal constructor whose ServerName was
        /// never assigned.
        /// </summary>
        public override string ToString()
        {
            return ServerName;
        }
        
        #endregion
    }
}

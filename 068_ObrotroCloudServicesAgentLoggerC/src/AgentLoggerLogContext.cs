/*
 * Builds the agent logger's own log context. The constructor passes the context itself to
 * Settings, reads the plugin log folder from it, and points a Serilog-backed logger at the
 * provider log file there. It then attaches a transaction context. Log and Transaction are set
 * once and never replaced.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Serilog;
using Serilog.Events;
using ILogger = Obrotro.CloudServices.AgentFoundation.Common.Logging.ILogger;

namespace Obrotro.CloudServices.AgentLogger.Core
{
    /// <summary>
    /// Log context of the agent logger itself: writes through Serilog to its provider log file beneath the plugin log
    /// folder.
    /// </summary>
    internal sealed class AgentLoggerLogContext : ILogContext
    {
        private const string RoleName = "AgentLogger";

        private const string ApplicationProviderName = "Obrotro-CloudServicesAgentLogger-Application";

        /// <summary>
        /// One mebibyte, 1,048,576 bytes, passed as the file size cap.
        /// </summary>
        private const int MaxLogFileSize = 1024 * 1024;

        public AgentLoggerLogContext()
        {
            // Settings receives this while Log and Transaction are still null.
            var settings = new Settings(this);
            Log = new SerilogLogger(
                this,
                RoleName,
                LogFormatting.GetProviderLogFilePath(ApplicationProviderName, settings.PluginLogFileLocation),
                MaxLogFileSize,
                RollingInterval.Minute,
                LogEventLevel.Verbose);

            Transaction = new TransactionContext(this);
        }

        public ILogger Log { get; }

        public ITransactionContext Transaction { get; }
    }
}

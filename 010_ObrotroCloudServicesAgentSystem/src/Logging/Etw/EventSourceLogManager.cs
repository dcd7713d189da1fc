using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Serilog;
using Serilog.Events;
using ILogger = Obrotro.CloudServices.AgentFoundation.Common.Logging.ILogger;

namespace Obrotro.CloudServices.AgentSystem.Logging.Etw
{
    /// <summary>
    /// Log context of the agent system: writes through Serilog to its provider log file beneath the plugin log
    /// folder, which the agent logger collects.
    /// </summary>
    public class EventSourceLogManager : ILogContext
    {
        private const string RoleName = "AgentSystem";

        /// <summary>
        /// Names the provider log file and its folder.
        /// </summary>
        public const string ApplicationProviderName = "Obrotro-CloudServicesAgentSystem-Application";

        private const int MaxLogFileSize = 1024 * 1024;

        public EventSourceLogManager()
        {
            // Settings is given this context before Log is assigned, so it must not log during construction.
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

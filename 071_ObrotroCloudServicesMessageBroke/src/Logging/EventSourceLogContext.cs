using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Serilog;
using Serilog.Events;
using ILogger = Obrotro.CloudServices.AgentFoundation.Common.Logging.ILogger;

namespace Obrotro.CloudServices.MessageBroker.Logging
{
    /// <summary>
    /// Log context that writes through Serilog to the provider log file.
    /// </summary>
    public class EventSourceLogContext : ILogContext
    {
        private const string RoleName = "MessageBroker";

        // this is used to construct the name of the file that the current agent requires as part of it's provider log.
        private const string ApplicationProviderName = "Obrotro-CloudServicesMessageBroker-Application";

        /// <summary>
        /// The maximum size of the provider log file.
        /// </summary>
        private const int MaxLogFileSize = 1024 * 1024;

        /// <summary>
        /// Create a log context that will be injected into all subsequent classes.
        /// </summary>
        public EventSourceLogContext()
        {
            // Settings is given this context before Log is assigned, so it must not log during
            // construction.
            var settings = new Settings(this);
            this.Log = new SerilogLogger(
                this,
                EventSourceLogContext.RoleName,
                LogFormatting.GetProviderLogFilePath(EventSourceLogContext.ApplicationProviderName, settings.PluginLogFileLocation),
                EventSourceLogContext.MaxLogFileSize,
                RollingInterval.Minute,
                LogEventLevel.Verbose);

            // Created after Log so the transaction context can use it.
            this.Transaction = new TransactionContext(this);
        }

        /// <summary>
        /// Gets the log interface.
        /// </summary>
        public ILogger Log { get; }

        /// <summary>
        /// Gets the context tracking interface.
        /// </summary>
        public ITransactionContext Transaction { get; }
    }
}

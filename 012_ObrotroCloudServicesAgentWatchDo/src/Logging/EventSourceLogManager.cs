using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;


namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    /// <summary>
    /// This one logger object serves as both Log and EventLogger, so plain logs and event-log
    /// entries end up in the same files.
    /// </summary>
    public class EventSourceLogManager : IAgentWatchDogLogContext
    {
        /// <summary>
        /// Role name for the Agent Watchdog
        /// </summary>
        private const string RoleName = "AgentWatchDog";

        /// <summary>
        /// Application's provider name for the debugging traces
        /// </summary>
        private const string ApplicationProviderName = "Obrotro-CloudServicesAgentWatchDog-Application";

        /// <summary>
        /// Initializes a new instance of the log manager
        /// </summary>
        public EventSourceLogManager()
        {
            // The settings receive this instance as their log context before Log is assigned, so
            // any logging they do during construction sees a null Log. A null registry is passed
            // in.
            var settings = new Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings(this, (IRegistry)null);
            var eventLogger = new EventSerilogLogger(this, RoleName, LogFormatting.GetProviderLogFilePath(ApplicationProviderName, settings.PluginLogFileLocation));
            Log = eventLogger;
            EventLogger = eventLogger;
            // Transaction is created last and given this, which by now has Log and EventLogger
            // set.
            Transaction = new TransactionContext(this);
        }

        /// <inheritdoc />
        public ILogger Log { get; }

        /// <inheritdoc />
        public IEventLogger EventLogger { get;  private set; }

        /// <inheritdoc />
        public ITransactionContext Transaction { get; }
    }
}

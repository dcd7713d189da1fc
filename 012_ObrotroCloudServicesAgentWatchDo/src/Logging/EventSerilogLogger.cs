/*
 * Turns each IEventLogger call into a formatted event-log entry: the matching resource string is
 * filled with the call's arguments, then handed to the inherited EventLogInformation,
 * EventLogError or EventLogCritical. Every entry uses category 0 and a fixed event id from 10000
 * to 10008. These ids match the ones ApplicationEventSource writes for the same messages, so both
 * logging paths report a given event under one number. The constructor passes Serilog's minute
 * rolling interval and the Verbose level to the base logger.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.Properties;
using Serilog;
using Serilog.Events;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    public class EventSerilogLogger : SerilogLogger, IEventLogger
    {
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="logContext">A log context.</param>
        /// <param name="roleName">Name of role representing the plugin, ex; AgentWatchdog, AgentCommunicationModule </param>
        /// <param name="logPath">Location where the plugin logs are written to, along with the file name</param>
        public EventSerilogLogger(ILogContext logContext, string roleName, string logPath)
            : base(logContext, roleName, logPath, 2048L, RollingInterval.Minute, LogEventLevel.Verbose)
        {
        }

        /// <inheritdoc />
        public void ConnectedToMessagingService(string messagingServiceDomainName)
        {
            EventLogInformation(0, 10000, string.Format(Resources.ConnectedToMessagingService, messagingServiceDomainName));
        }

        /// <inheritdoc />
        public void ConnectedToMessagingService(string messagingServiceDomainName, string webProxyAddress)
        {
            // The proxy overload uses its own resource string, with the proxy address as the
            // second argument, and the next id up, 10001 instead of 10000; the unable-to-connect
            // pair follows the same pattern with 10002 and 10003.
            EventLogInformation(0, 10001, string.Format(Resources.ConnectedToMessagingServiceWithWebProxy, messagingServiceDomainName, webProxyAddress));
        }

        /// <inheritdoc />
        public void UnableToConnectToMessagingService(string messagingServiceDomainName)
        {
            EventLogError(0, 10002, string.Format(Resources.UnableToConnectToMessagingService, messagingServiceDomainName));
        }

        /// <inheritdoc />
        public void UnableToConnectToMessagingService(string messagingServiceDomainName, string webProxyAddress)
        {
            EventLogError(0, 10003, string.Format(Resources.UnableToConnectToMessagingServiceWithWebProxy, messagingServiceDomainName, webProxyAddress));
        }

        /// <inheritdoc />
        public void ClockOutOfSyncError()
        {
            // Takes no arguments, so the resource text is logged as it stands, and it is the only
            // entry written at critical level.
            EventLogCritical(0, 10004, Resources.ClockOutOfSyncError);
        }

        /// <inheritdoc />
        public void ConnectivityCheckFailure(string checkName, string providerName, bool stateChange)
        {
            // stateChange picks both the id and the wording: true means the check has just gone
            // from healthy to failed (10005), false means it was already failing (10006), so the
            // first failure and repeat failures carry different ids.
            if (stateChange)
            {
                EventLogError(0, 10005, string.Format(Resources.ConnectivityCheckHealthyToFailedStatus, checkName, providerName));
                return;
            }

            EventLogError(0, 10006, string.Format(Resources.ConnectivityCheckFailedStatus, checkName, providerName));
        }

        /// <inheritdoc />
        public void ConnectivityCheckHealthy(string checkName, string providerName, bool stateChange)
        {
            // Mirrors the failure method: 10007 marks a change from failed back to healthy, and
            // 10008 a check that stays healthy; both are logged at information level.
            if (stateChange)
            {
                EventLogInformation(0, 10007, string.Format(Resources.ConnectivityCheckFailedToHealthyStatus, checkName, providerName));
                return;
            }

            EventLogInformation(0, 10008, string.Format(Resources.ConnectivityCheckHealthyStatus, checkName, providerName));
        }
    }
}

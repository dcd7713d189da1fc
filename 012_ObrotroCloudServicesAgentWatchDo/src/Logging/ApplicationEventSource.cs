#pragma warning disable CS1591

using System.Diagnostics.Tracing;
using Obrotro.CloudServices.AgentWatchDog.Properties;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    /// <summary>
    /// The EventSource Name must match ApplicationProviderName in EventSourceLogManager, because
    /// the log file path is built from that string.
    /// </summary>
    [EventSource(Name = "Obrotro-CloudServicesAgentWatchDog-Application")]
    [EventLogSource(Facility = "Application", Source = "Obrotro.CloudServices.AgentWatchDog")]
    public class ApplicationEventSource : EventSource
    {
        /// <summary>
        /// The event trace provider instance.
        /// </summary>
        public static readonly ApplicationEventSource Log = new ApplicationEventSource();

        #region ETW Methods

        /// <summary>
        /// Records an event trace at Verbose level.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 1, Keywords = Keywords.App, Level = EventLevel.Verbose, Message = "TransactionId={0} RoleName=AgentWatchDog Message={1}")]
        public void Verbose(string transactionId, string message)
        {
            // Each WriteEvent id must match the eventId in its Event attribute, and the argument
            // types must match the method signature. Otherwise the EventSource fails its manifest
            // checks.
            if (IsEnabled(EventLevel.Verbose, Keywords.App))
            {
                WriteEvent(1, transactionId, message);
            }
        }

        /// <summary>
        /// Records an event trace at Information level.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 2, Keywords = Keywords.App, Level = EventLevel.Informational, Message = "TransactionId={0} RoleName=AgentWatchDog Message={1}")]
        public void Information(string transactionId, string message)
        {
            if (IsEnabled(EventLevel.Informational, Keywords.App))
            {
                WriteEvent(2, transactionId, message);
            }
        }

        /// <summary>
        /// Records an event trace at Warning level.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 3, Keywords = Keywords.App, Level = EventLevel.Warning, Message = "TransactionId={0} RoleName=AgentWatchDog Message={1}")]
        public void Warning(string transactionId, string message)
        {
            if (IsEnabled(EventLevel.Warning, Keywords.App))
            {
                WriteEvent(3, transactionId, message);
            }
        }

        /// <summary>
        /// Records an event trace when a non-critical error occurs.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 4, Keywords = EventKeywords.None, Level = EventLevel.Error, Message = "TransactionId={0} RoleName=AgentWatchDog Message={1}")]
        public void Error(string transactionId, string message)
        {
            // The attribute declares no keywords, but this check still requires the App keyword. A
            // listener enabled only for EventLog therefore gets no Error or Critical events from
            // this method.
            if (IsEnabled(EventLevel.Error, Keywords.App))
            {
                WriteEvent(4, transactionId, message);
            }
        }

        /// <summary>
        /// Records an event when a operation fails with an unexpected condition or this scenario may lead to a complete failure in the role.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 5, Keywords = EventKeywords.None, Level = EventLevel.Critical, Message = "TransactionId={0} RoleName=AgentWatchDog Message={1}")]
        public void Critical(string transactionId, string message)
        {
            if (IsEnabled(EventLevel.Critical, Keywords.App))
            {
                WriteEvent(5, transactionId, message);
            }
        }

        /// <summary>
        /// Records an event trace at Verbose level for an Eventlog entry.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="categoryId">Event categoryId</param>
        /// <param name="eventId">Event Id.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 6, Keywords = Keywords.EventLog, Level = EventLevel.Verbose, Message = "TransactionId={0} RoleName=AgentWatchDog CategoryId={1} EventId={2} Message={3}")]
        public void EventLogVerbose(string transactionId, short categoryId, int eventId, string message)
        {
            if (IsEnabled(EventLevel.Verbose, Keywords.EventLog))
            {
                WriteEvent(6, transactionId, categoryId, eventId, message);
            }
        }

        /// <summary>
        /// Records an event trace at Information level.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="categoryId">Event categoryId</param>
        /// <param name="eventId">Event Id.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 7, Keywords = Keywords.EventLog, Level = EventLevel.Informational, Message = "TransactionId={0} RoleName=AgentWatchDog CategoryId={1} EventId={2} Message={3}")]
        public void EventLogInformation(string transactionId, short categoryId, int eventId, string message)
        {
            if (IsEnabled(EventLevel.Informational, Keywords.EventLog))
            {
                WriteEvent(7, transactionId, categoryId, eventId, message);
            }
        }

        /// <summary>
        /// Records an event trace at Warning level.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="categoryId">Event categoryId</param>
        /// <param name="eventId">Event Id.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 8, Keywords = Keywords.EventLog, Level = EventLevel.Warning, Message = "TransactionId={0} RoleName=AgentWatchDog CategoryId={1} EventId={2} Message={3}")]
        public void EventLogWarning(string transactionId, short categoryId, int eventId, string message)
        {
            if (IsEnabled(EventLevel.Warning, Keywords.EventLog))
            {
                WriteEvent(8, transactionId, categoryId, eventId, message);
            }
        }

        /// <summary>
        /// Records an event trace when a non-critical error occurs.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="categoryId">Event categoryId</param>
        /// <param name="eventId">Event Id.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 9, Keywords = Keywords.EventLog, Level = EventLevel.Error, Message = "TransactionId={0} RoleName=AgentWatchDog CategoryId={1} EventId={2} Message={3}")]
        public void EventLogError(string transactionId, short categoryId, int eventId, string message)
        {
            if (IsEnabled(EventLevel.Error, Keywords.EventLog))
            {
                WriteEvent(9, transactionId, categoryId, eventId, message);
            }
        }

        /// <summary>
        /// Records an event when a operation fails with an unexpected condition or this scenario may lead to a complete failure in the role.
        /// </summary>
        /// <param name="transactionId">Unique Id for the transaction which generated the log.</param>
        /// <param name="categoryId">Event categoryId</param>
        /// <param name="eventId">Event Id.</param>
        /// <param name="message">A message to log.</param>
        [Event(eventId: 10, Keywords = Keywords.EventLog, Level = EventLevel.Critical, Message = "TransactionId={0} RoleName=AgentWatchDog CategoryId={1} EventId={2} Message={3}")]
        public void EventLogCritical(string transactionId, short categoryId, int eventId, string message)
        {
            if (IsEnabled(EventLevel.Critical, Keywords.EventLog))
            {
                WriteEvent(10, transactionId, categoryId, eventId, message);
            }
        }

        #endregion ETW Methods

        /// <summary>
        /// NonEvent keeps this helper out of the manifest. The numbers 0 and 10000 are the category
        /// and event-log ids, passed through as payload of ETW event 7.
        /// </summary>
        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10000, ResourceName = nameof(Resources.ConnectedToMessagingService), Level = EventLevel.Informational)]
        public void ConnectedToMessagingService(string transactionId, string serviceBusDomainName)
        {
            EventLogInformation(transactionId, 0, 10000, string.Format(Resources.ConnectedToMessagingService, serviceBusDomainName));
        }

        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10001, ResourceName = nameof(Resources.ConnectedToMessagingServiceWithWebProxy), Level = EventLevel.Informational)]
        public void ConnectedToMessagingServiceWithWebProxy(string transactionId, string serviceBusDomainName, string webProxyAddress)
        {
            EventLogInformation(transactionId, 0, 10001, string.Format(Resources.ConnectedToMessagingServiceWithWebProxy, serviceBusDomainName, webProxyAddress));
        }

        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10002, ResourceName = nameof(Resources.UnableToConnectToMessagingService), Level = EventLevel.Error)]
        public void UnableToConnectToMessagingService(string transactionId, string serviceBusDomainName)
        {
            EventLogError(transactionId, 0, 10002, string.Format(Resources.UnableToConnectToMessagingService, serviceBusDomainName));
        }

        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10003, ResourceName = nameof(Resources.UnableToConnectToMessagingServiceWithWebProxy), Level = EventLevel.Error)]
        public void UnableToConnectToMessagingServiceWithWebProxy(string transactionId, string serviceBusDomainName, string webProxyAddress)
        {
            EventLogError(transactionId, 0, 10003, string.Format(Resources.UnableToConnectToMessagingServiceWithWebProxy, serviceBusDomainName, webProxyAddress));
        }

        /// <summary>
        /// The event log message is the resource text as is, with no arguments formatted into it.
        /// </summary>
        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10004, ResourceName = nameof(Resources.ClockOutOfSyncError), Level = EventLevel.Critical)]
        public void ClockOutOfSyncError(string transactionId)
        {
            EventLogCritical(transactionId, 0, 10004, Resources.ClockOutOfSyncError);
        }

        /// <summary>
        /// The attribute names id 10005 and the healthy-to-failed text, but the ids actually written
        /// depend on stateChange: 10005 when healthy turns to failed, 10006 for a continuing
        /// failure.
        /// </summary>
        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10005, ResourceName = nameof(Resources.ConnectivityCheckHealthyToFailedStatus), Level = EventLevel.Error)]
        public void ConnectivityCheckFailure(string transactionId, string checkName, string providerName, bool stateChange)
        {
            if (stateChange)
            {
                EventLogError(transactionId, 0, 10005, string.Format(Resources.ConnectivityCheckHealthyToFailedStatus, checkName, providerName));
                return;
            }

            EventLogError(transactionId, 0, 10006, string.Format(Resources.ConnectivityCheckFailedStatus, checkName, providerName));
        }

        /// <summary>
        /// The ids written are 10007 when failed turns to healthy and 10008 for a continuing
        /// healthy state. The attribute's 10006 is not written by this method.
        /// </summary>
        [NonEvent]
        [EventLogEvent(CategoryId = 0, Id = 10006, ResourceName = nameof(Resources.ConnectivityCheckFailedToHealthyStatus), Level = EventLevel.Informational)]
        public void ConnectivityCheckHealthy(string transactionId, string checkName, string providerName, bool stateChange)
        {
            if (stateChange)
            {
                EventLogInformation(transactionId, 0, 10007, string.Format(Resources.ConnectivityCheckFailedToHealthyStatus, checkName, providerName));
                return;
            }

            EventLogInformation(transactionId, 0, 10008, string.Format(Resources.ConnectivityCheckHealthyStatus, checkName, providerName));
        }

        /// <summary>
        /// This class defines the keywords used by the event trace methods
        /// </summary>

        public class Keywords
        {
            /// <summary>
            /// Identify application log
            /// </summary>
            public const EventKeywords App = (EventKeywords)1L;

            /// <summary>
            /// Identify event log entries
            /// </summary>
            public const EventKeywords EventLog = (EventKeywords)2L;
        }

        /// <inheritdoc />
        public ApplicationEventSource() { }
    }
}

/*
 * Turns logger calls into events on ApplicationEventSource.Log, adding the transaction id that the
 * log context holds at the moment of each call. The proxy overloads go to separate WithWebProxy
 * events rather than passing an empty proxy. The connectivity methods pass the check name,
 * provider name and state-change flag through unchanged.
 */
using System.Diagnostics.Tracing;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    public class EventViewerLogger : IEventLogger
    {
        private readonly ILogContext _logContext;

        public EventViewerLogger(ILogContext logContext)
        {
            _logContext = logContext;
        }

        public void ConnectedToMessagingService(string messagingServiceDomainName)
        {
            // The id is read on each call, not at construction, so events follow the context's
            // current transaction.
            ApplicationEventSource.Log.ConnectedToMessagingService(_logContext.Transaction.Id, messagingServiceDomainName);
        }
        
        public void ConnectedToMessagingService(string messagingServiceDomainName, string webProxyAddress)
        {
            ApplicationEventSource.Log.ConnectedToMessagingServiceWithWebProxy(_logContext.Transaction.Id, messagingServiceDomainName, webProxyAddress);
        }

        public void UnableToConnectToMessagingService(string messagingServiceDomainName)
        {
            ApplicationEventSource.Log.UnableToConnectToMessagingService(_logContext.Transaction.Id, messagingServiceDomainName);
        }
        
        public void UnableToConnectToMessagingService(string messagingServiceDomainName, string webProxyAddress)
        {
            ApplicationEventSource.Log.UnableToConnectToMessagingServiceWithWebProxy(_logContext.Transaction.Id, messagingServiceDomainName, webProxyAddress);
        }

        public void ClockOutOfSyncError()
        {
            ApplicationEventSource.Log.ClockOutOfSyncError(_logContext.Transaction.Id);
        }
        
        /// <summary>
        /// stateChange is forwarded as given; this class does not compare it with any earlier
        /// check.
        /// </summary>
        public void ConnectivityCheckFailure(string checkName, string providerName, bool stateChange)
        {
            ApplicationEventSource.Log.ConnectivityCheckFailure(_logContext.Transaction.Id, checkName, providerName, stateChange);
        }

        public void ConnectivityCheckHealthy(string checkName, string providerName, bool stateChange)
        {
            ApplicationEventSource.Log.ConnectivityCheckHealthy(_logContext.Transaction.Id, checkName, providerName, stateChange);
        }
    }
}

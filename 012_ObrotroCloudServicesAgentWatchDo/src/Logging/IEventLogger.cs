/*
 * Records notable watchdog events: connection success or failure to the messaging service, each
 * with an overload adding the web proxy address, clock drift, and connectivity check outcomes.
 * Connectivity calls name the check and provider and pass a stateChange flag.
 */
namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    public interface IEventLogger
    {
        void ConnectedToMessagingService(string messagingServiceDomainName);
        void ConnectedToMessagingService(string messagingServiceDomainName, string webProxyAddress);
        void UnableToConnectToMessagingService(string messagingServiceDomainName);
        void UnableToConnectToMessagingService(string messagingServiceDomainName, string webProxyAddress);

        void ClockOutOfSyncError();

        void ConnectivityCheckFailure(string checkName, string providerName, bool stateChange);
        void ConnectivityCheckHealthy(string checkName, string providerName, bool stateChange);
    }
}

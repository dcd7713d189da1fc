/*
 * WCF service contract through which on-premises components read cloud settings: whether cloud
 * features and the message broker are enabled, service addresses, the signing key and its
 * algorithm, and connection strings for the service bus, signal bus and log queue. It also returns
 * customer, edge server and resource location identifiers, the maintenance state and a NetBIOS
 * query timeout.
 */
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    [ServiceContract]
    public interface ICloudConfigurationProvider
    {
        [OperationContract]
        bool IsEnabled();

        [OperationContract]
        string GetServiceAddress(string serviceName);

        [OperationContract]
        string GetSigningKey();

        [OperationContract]
        string GetServiceKeySigningAlgorithm();

        /// <summary>
        /// GetSignedKey takes a URL, unlike GetSigningKey, which takes no argument.
        /// </summary>
        [OperationContract]
        string GetSignedKey(string url);

        [OperationContract]
        string GetServiceBusConnectionString();

        [OperationContract]
        string GetSignalBusConnectionString();

        [OperationContract]
        bool IsMessageBrokerEnabled();

        [OperationContract]
        string GetCustomerName();

        [OperationContract]
        string GetCustomerOrgId();

        [OperationContract]
        string GetServiceProfileName();

        [OperationContract]
        string GetEdgeServerId();

        [OperationContract]
        string GetResourceLocationId();

        [OperationContract]
        string GetRegisteredServiceName();

        [OperationContract]
        string GetEdgeServerVersion();

        [OperationContract]
        bool IsInMaintenance();

        [OperationContract]
        string GetLogQueueConnectionString();

        [OperationContract]
        string GetLogQueueName();

        [OperationContract]
        int NetBiosQueryTimeout();
    }
}

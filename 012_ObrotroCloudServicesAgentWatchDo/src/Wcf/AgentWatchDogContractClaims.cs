/*
 * Builds the table of which caller groups may call each named-pipe operation: the constructor
 * makes 45 Add calls, each pairing a ContractClaimType with a path. The first two segments of a
 * path match a ServicePath given to a NamedPipeHostController in ServiceEndpointHost, and the
 * segment after that is the operation. Three claim types appear. Everyone covers ping, health
 * data, unregister and the connectivity checks. NetworkService and BuiltInAdministrators together
 * cover the 19 configuration reads, and BuiltInAdministrators alone covers messaging and recovery.
 * How entries are matched against callers is left to ContractClaimsBase.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentWatchDog.Wcf
{
    /// <summary>
    /// Adds no fields or methods of its own; every entry is supplied through the inherited Add
    /// during construction.
    /// </summary>
    public class AgentWatchDogContractClaims : ContractClaimsBase
    {
        /// <summary>
        /// A path may be added under several claim types, as the configuration reads are, and each
        /// pairing takes its own Add call.
        /// </summary>
        public AgentWatchDogContractClaims()
        {
            // A path is a controller's ServicePath with a leading slash, followed by the
            // operation: ServicePath "Foundation/Ping" plus operation Ping gives
            // "/Foundation/Ping/Ping". Renaming a ServicePath without updating these strings
            // leaves its entries naming a path that no host serves.
            Add(ContractClaimType.Everyone, "/Foundation/Ping/Ping");
            Add(ContractClaimType.Everyone, "/Foundation/HealthData/HealthData");
            // Each configuration read is listed once for NetworkService and once for BuiltInAdministrators rather than
            // for Everyone, so a new read operation needs both lines.
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/IsEnabled");
            // Every configuration read from here to NetBiosQueryTimeout has the same
            // NetworkService-then-BuiltInAdministrators pairing, so those 19 operations make up 38
            // of the 45 entries.
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/IsEnabled");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetServiceAddress");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetServiceAddress");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetSigningKey");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetSigningKey");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetServiceKeySigningAlgorithm");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetServiceKeySigningAlgorithm");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetSignedKey");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetSignedKey");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetServiceBusConnectionString");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetServiceBusConnectionString");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetSignalBusConnectionString");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetSignalBusConnectionString");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/IsMessageBrokerEnabled");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/IsMessageBrokerEnabled");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetResourceLocationId");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetResourceLocationId");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetCustomerName");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetCustomerName");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetServiceProfileName");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetServiceProfileName");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetCustomerOrgId");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetCustomerOrgId");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetEdgeServerId");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetEdgeServerId");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetRegisteredServiceName");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetRegisteredServiceName");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetEdgeServerVersion");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetEdgeServerVersion");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/IsInMaintenance");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/IsInMaintenance");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetLogQueueConnectionString");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetLogQueueConnectionString");
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/GetLogQueueName");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/GetLogQueueName");
            // Unlike the reads above it, this operation name has no Get or Is prefix, so keep it
            // in exactly this form in both lines.
            Add(ContractClaimType.NetworkService, "/Foundation/GetCloudConfiguration/NetBiosQueryTimeout");
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/GetCloudConfiguration/NetBiosQueryTimeout");
            // Unregister and the connectivity operations are granted to Everyone, the same as Ping.
            Add(ContractClaimType.Everyone, "/AgentWatchDog/Unregister/UnregisterConnector");
            // Check and AreProvidersReady both belong to the AgentWatchDog/ConnectivityCheck host,
            // which ServiceEndpointHost builds around a ConnectivityCheckProvider; each operation
            // on a host needs its own entry.
            Add(ContractClaimType.Everyone, "/AgentWatchDog/ConnectivityCheck/Check");
            Add(ContractClaimType.Everyone, "/AgentWatchDog/ConnectivityCheck/AreProvidersReady");
            // SendMessage has only a BuiltInAdministrators entry; unlike the configuration reads, it has no
            // NetworkService line.
            Add(ContractClaimType.BuiltInAdministrators, "/AgentWatchDog/Messaging/SendMessage");

            // Recovery Channel
            // RecreateServiceHost tears down and rebuilds a service host, so, like SendMessage, it is granted to
            // BuiltInAdministrators only.
            Add(ContractClaimType.BuiltInAdministrators, "/Foundation/Recovery/RecreateServiceHost");
        }
    }
}

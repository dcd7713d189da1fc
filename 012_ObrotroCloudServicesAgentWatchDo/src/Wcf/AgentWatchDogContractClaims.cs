using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentWatchDog.Wcf
{
    /// <summary>
    /// Each path is a leading slash, a ServicePath set in ServiceEndpointHost.GetControllers, and
    /// an operation name, so renaming a ServicePath or an operation means changing the matching
    /// entries here too.
    /// </summary>
    public class AgentWatchDogContractClaims : ContractClaimsBase
    {
        public AgentWatchDogContractClaims()
        {
            Add(ContractClaimType.All, "/Foundation/Ping/Ping");
            // Each configuration read is listed once for ReadOnly and once for Admin rather than
            // as All, so a new read operation needs both lines.
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/IsEnabled");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/IsEnabled");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetServiceAddress");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetServiceAddress");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetSigningKey");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetSigningKey");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetServiceKeySigningAlgorithm");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetServiceKeySigningAlgorithm");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetSignedKey");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetSignedKey");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetServiceBusConnectionString");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetServiceBusConnectionString");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetSignalBusConnectionString");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetSignalBusConnectionString");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetResourceLocationId");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetResourceLocationId");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetCustomerName");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetCustomerName");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetServiceProfileName");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetServiceProfileName");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetCustomerOrgId");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetCustomerOrgId");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetEdgeServerId");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetEdgeServerId");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetRegisteredServiceName");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetRegisteredServiceName");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetEdgeServerVersion");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetEdgeServerVersion");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/IsInMaintenance");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/IsInMaintenance");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetLogQueueConnectionString");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetLogQueueConnectionString");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/GetLogQueueName");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/GetLogQueueName");
            Add(ContractClaimType.ReadOnly, "/Foundation/GetCloudConfiguration/NetBiosQueryTimeout");
            Add(ContractClaimType.Admin, "/Foundation/GetCloudConfiguration/NetBiosQueryTimeout");
            // Unregister and the connectivity operations are granted to All, the same as Ping.
            Add(ContractClaimType.All, "/AgentWatchDog/Unregister/UnregisterConnector");
            Add(ContractClaimType.All, "/AgentWatchDog/ConnectivityCheck/Check");
            Add(ContractClaimType.All, "/AgentWatchDog/ConnectivityCheck/AreProvidersReady");
            // SendMessage has only an Admin entry; unlike the configuration reads, it has no
            // ReadOnly line.
            Add(ContractClaimType.Admin, "/AgentWatchDog/Messaging/SendMessage");

            // Recovery Channel
            Add(ContractClaimType.ReadOnly, "/Foundation/Recovery/RecreateServiceHost");
            // RecreateServiceHost is granted to ReadOnly as well as Admin, the same as the
            // configuration reads.
            Add(ContractClaimType.Admin, "/Foundation/Recovery/RecreateServiceHost");
        }
    }
}

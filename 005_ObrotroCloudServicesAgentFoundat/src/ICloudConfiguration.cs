using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    /// <summary>
    /// This is disposable. Of its members, only the resource location id and edge server version
    /// are documented; the rest carry only their names, and NetBiosQueryTimeout gives no unit.
    /// </summary>
    public interface ICloudConfiguration : IDisposable
    {
        bool IsEnabled();
        string GetServiceBusConnectionString();
        string GetSignalBusConnectionString();
        bool IsMessageBrokerEnabled();
        string GetServiceAddress(string serviceAddress);
        string GetEdgeServerId();

        /// <summary>
        /// Gets the unique resource location id of this edge server in Obrotro Cloud. 
        /// </summary>
        /// <returns>Resource location Id</returns>
        string GetResourceLocationId();

        /// <summary>
        /// Gets the edge server version, e.g. DDC version.
        /// </summary>
        /// <returns>Edge server version</returns>
        string GetEdgeServerVersion();

        string GetRegisteredServiceName();
        string GetSigningKey();
        string GetServiceKeySigningAlgorithm();
        string GetSignedKey(string url);
        string GetCustomerName();
        string GetCustomerOrgId();
        string GetServiceProfileName();
        bool IsInMaintenance();
        string GetLogQueueConnectionString();
        string GetLogQueueName();
        int NetBiosQueryTimeout();
    }
}

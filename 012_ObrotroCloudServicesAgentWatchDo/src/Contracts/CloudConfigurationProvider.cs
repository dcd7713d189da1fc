using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Wcf;
using System.Diagnostics.CodeAnalysis;
using static Obrotro.CloudServices.AgentFoundation.Common.Registry.SettingsUtilities;
using static Obrotro.CloudServices.AgentWatchDog.Tools.BranchIntegrationUtils;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    /// <summary>
    /// The behavior attribute applies error handling to every contract operation, so exceptions
    /// raised by the getters, such as a null RegistrySettings, go through it instead of reaching
    /// the WCF caller directly.
    /// </summary>
    [ErrorHandlingBehavior]
    public sealed class CloudConfigurationProvider : ICloudConfigurationProvider
    {
        /// <summary>
        /// Most values come from these settings, while the edge server version is the only value
        /// read from the configuration.
        /// </summary>
        private readonly IAgentWatchDogSettings _settings;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Neither argument is checked for null; a null value only fails later, when an operation
        /// that reads it is called.
        /// </summary>
        public CloudConfigurationProvider(IAgentWatchDogSettings settings, IConfiguration configuration)
        {
            _settings = settings;
            _configuration = configuration;
        }

        /// <summary>
        /// Agent watch dog is configured to be used
        /// </summary>
        /// <returns>Indicates if agent watch dog is configured</returns>
        public bool IsEnabled() => _settings.EnabledState == AgentWatchDogEnabled.Enabled;

        /// <summary>
        /// Gets service uri
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>Service uri</returns>
        public string GetServiceAddress(string serviceName) =>
            GenerateServiceUri(
                UseBranchIntegrationFormat(serviceName, _settings) ?
                    _settings.RegistrySettings.BranchIntegrationServiceAddressFormat :
                    _settings.RegistrySettings.ServiceAddressFormat,
                serviceName,
                _settings.RegistrySettings.CustomerName);

        /// <summary>
        /// Gets signing key
        /// </summary>
        /// <returns>Signing key</returns>
        public string GetSigningKey() => _settings.AuthenticationSigningKey;

        /// <summary>
        /// Gets service key signing algorithm
        /// </summary>
        /// <returns>Signing algorithm</returns>
        public string GetServiceKeySigningAlgorithm()
        {
            // RegistrySettings may be null here, unlike in the other getters, which dereference it
            // directly; a null setting becomes an empty string, so it is checked by IsValid like
            // any other value rather than throwing.
            var algorithm = _settings.RegistrySettings?.ServiceKeySigningAlgorithm ?? string.Empty;
            // Any algorithm name that CwsSigningAlgorithm rejects, including an empty or missing
            // setting, is replaced by the fixed default, so callers always receive a name that
            // passes IsValid or that default.
            return CwsSigningAlgorithm.IsValid(algorithm) ? algorithm : "CC-RSA-SHA256-2";
        }

        /// <summary>
        /// Gets signed key
        /// </summary>
        /// <param name="url">Url</param>
        /// <returns>Signing key</returns>
        public string GetSignedKey(string url)
        {
            // Signing is delegated entirely to the settings object, so how the url is signed and
            // what happens on a null or empty url depend on that implementation.
            return _settings.GetSignedKey(url);
        }

        /// <summary>
        /// Gets service bus connection string
        /// </summary>
        /// <returns>Service bus connection string</returns>
        public string GetServiceBusConnectionString()
        {
            // This always returns an empty string and reads no setting, so callers must treat
            // empty as having no service bus connection; the messaging address is supplied through
            // GetSignalBusConnectionString instead.
            return string.Empty;
        }

        /// <summary>
        /// Addresses used to connect to signal bus
        /// </summary>
        /// <returns>Messaging address</returns>
        public string GetSignalBusConnectionString()
        {
            return _settings.MessagingAddress;
        }

        /// <summary>
        /// Whether the message broker is enabled
        /// </summary>
        /// <returns>Message broker flag</returns>
        public bool IsMessageBrokerEnabled() => _settings.IsMessageBrokerEnabled;

        /// <summary>
        /// Gets customer name
        /// </summary>
        /// <returns>Customer name</returns>
        public string GetCustomerName() => _settings.RegistrySettings.CustomerName;

        /// <summary>
        /// Gets service profile name
        /// </summary>
        /// <returns>Service profile name</returns>
        public string GetServiceProfileName() => _settings.RegistrySettings.ServiceProfileName;

        /// <summary>
        /// Gets customer organization ID
        /// </summary>
        /// <returns>Customer organization ID</returns>
        public string GetCustomerOrgId() => _settings.RegistrySettings.CustomerOrgId;

        /// <summary>
        /// Gets edge server ID
        /// </summary>
        /// <returns>Server Id</returns>
        public string GetEdgeServerId()  => _settings.RegistrySettings.EdgeServerId;

        /// <summary>
        /// Gets resource location id
        /// </summary>
        /// <returns>Resource location id</returns>
        public string GetResourceLocationId() => _settings.ResourceLocationId;

        /// <summary>
        /// Gets the registered service name
        /// </summary>
        /// <returns>Registered service name</returns>
        public string GetRegisteredServiceName()    => _settings.RegistrySettings.RegisteredServiceName;

        /// <summary>
        /// Gets the edge service version
        /// </summary>
        /// <returns>Edge Server version</returns>
        public string GetEdgeServerVersion() => _configuration.EdgeServiceVersion;

        /// <summary>
        /// Gets the boolean value that indicates if the server is in maintenance-mode.
        /// </summary>
        /// <returns>Maintenance-mode flag</returns>
        public bool IsInMaintenance()   => _settings.RegistrySettings.InMaintenance;

        /// <summary>
        /// Gets the log connection string
        /// </summary>
        /// <returns>Log connection string</returns>
        public string GetLogQueueConnectionString() => _settings.LogQueueConnectionString;

        /// <summary>
        /// Gets the log queue name
        /// </summary>
        /// <returns>Log queue name</returns>
        public string GetLogQueueName() => _settings.LogQueueName;

        /// <summary>
        /// Gets the NetBIOS Query time out time
        /// </summary>
        /// <returns>NetBIOS query time out time</returns>
        public int NetBiosQueryTimeout() => _settings.RegistrySettings.NetBiosQueryTimeout;
    }
}

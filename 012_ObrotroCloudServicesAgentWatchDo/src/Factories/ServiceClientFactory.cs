using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

using System;
using System.Net.Http.Headers;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.CloudServices.ConnectivityCheck.Contracts;

namespace Obrotro.CloudServices.AgentWatchDog.Factories
{
    /// <summary>
    /// Settings must be set before any create method is called, or reading its registry settings
    /// throws.
    /// </summary>
    public sealed class ServiceClientFactory : IServiceClientFactory
    {
        private readonly ISecureSettings _secureSettings;
        private readonly ILogContext _logContext;

        private readonly IConfiguration _configuration;

        /// <summary>
        /// Clients are built from the current settings and signing key on each call, so a rotated
        /// key takes effect on the next client created.
        /// </summary>
        public IAgentWatchDogSettings Settings { get; set; }

        public ServiceClientFactory(ISecureSettings secureSettings, ILogContext logContext, IConfiguration configuration)
        {
            if (secureSettings == null)
                throw new ArgumentNullException(nameof(secureSettings));
            if (logContext == null)
                throw new ArgumentNullException(nameof(logContext));
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            _secureSettings = secureSettings;
            _logContext = logContext;
            _configuration = configuration;
        }

        /// <summary>
        /// Creates a service client that is instantiated in the domain of the AgentHost and authenticates with the provided service
        /// </summary>
        /// <param name="serviceName">The name of the service to authenticate with</param>
        /// <param name="global">True to target the service globally, false to target the specific CustomerName</param>
        /// <returns>A service client for the target service</returns>
        public IServiceClient CreateServiceClient(string serviceName, bool global = false)
        {
            // Get the base uri for the customers dedicated service
            var baseUri = _configuration.GenerateServiceUri(serviceName, Settings.RegistrySettings.CustomerName, Settings, global);

            // Setup the service authentication key
            var requestSettings = new RequestSettings
            {
                // Set the 30 second backoff period after a 429 is encountered
                RetryInterval = 30000,
                ServiceKeyParameters = new ServiceKeyParameters
                {
                    InstanceId = Settings.RegistrySettings.EdgeServerId,
                    ServiceName = Settings.RegistrySettings.RegisteredServiceName,
                    // Interim passing down the signing key to ApiClient. Once efsca keys are available, ApiClient will change to use "EdgeServerAuthenticationKey" and not signing key
#pragma warning disable CS0618 // Type or member is obsolete
                    SigningKey = _secureSettings.AuthenticationSigningKey
#pragma warning restore CS0618 // Type or member is obsolete
                },
                IncomingHeaders = new IncomingHeaders
                {
                    TransactionId = _logContext.Transaction.Id
                }
            };

            // Each call returns a new client that the caller must dispose. The transaction id is
            // fixed when the client is built.
            return new ServiceClient(baseUri, requestSettings);
        }

        /// <summary>
        /// Creates an agent hub client that is instantiated in the domain of the AgentHost and authenticates with Agent Hub
        /// </summary>
        /// <param name="timeout">Amount of time to wait for a connection before timing out.</param>
        /// <returns>A CloudEdgeServer client</returns>
        public IAgentHubClient CreateAgentHubClient(Optional<TimeSpan> timeout = default(Optional<TimeSpan>))
        {
            // Get the base uri for the customers dedicated service
            var baseUri = _configuration.GenerateServiceUri(RegistryHelper.AgentHubServiceName, Settings.RegistrySettings.CustomerName, Settings, false);

            // Setup the service authentication key
            var requestSettings = new RequestSettings
            {
                // Set the 30 second backoff period after a 429 is encountered
                RetryInterval = 30000,
                ServiceKeyParameters = new ServiceKeyParameters
                {
                    InstanceId = Settings.RegistrySettings.EdgeServerId,
                    ServiceName = Settings.RegistrySettings.RegisteredServiceName,
                    // Interim passing down the signing key to ApiClient. Once efsca keys are available, ApiClient will change to use "EdgeServerAuthenticationKey" and not signing key
#pragma warning disable CS0618 // Type or member is obsolete
                    SigningKey = _secureSettings.AuthenticationSigningKey
#pragma warning restore CS0618 // Type or member is obsolete
                },
                IncomingHeaders = new IncomingHeaders
                {
                    TransactionId = _logContext.Transaction.Id
                },
                Timeout = timeout
            };

            // The hub client always targets the customer's own hub, never the global one.
            return new AgentHubClient(new Uri(baseUri, UriKind.RelativeOrAbsolute), requestSettings);
        }

        /// <summary>
        /// Creates a trust client that is instantiated in the domain of the AgentHost and authenticates with the trust service
        /// </summary>
        /// <returns>A client for the trust service</returns>
        public ITrustClient GetTrustClient()
        {
            // Get the base uri for the trust service
            var baseUri = _configuration.GenerateServiceUri(RegistryHelper.TrustServiceName, Settings.RegistrySettings.CustomerName, Settings, false);

            // Setup the service authentication key
            var requestSettings = new RequestSettings
            {
                // Set the 30 second backoff period after a 429 is encountered
                RetryInterval = 30000,
                ServiceKeyParameters = new ServiceKeyParameters
                {
                    InstanceId = Settings.RegistrySettings.EdgeServerId,
                    ServiceName = Settings.RegistrySettings.RegisteredServiceName,
                    // Interim passing down the signing key to ApiClient. Once efsca keys are available, ApiClient will change to use "EdgeServerAuthenticationKey" and not signing key
#pragma warning disable CS0618 // Type or member is obsolete
                    SigningKey = _secureSettings.AuthenticationSigningKey
#pragma warning restore CS0618 // Type or member is obsolete
                },
                IncomingHeaders = new IncomingHeaders
                {
                    TransactionId = _logContext.Transaction.Id
                }
            };

            return new TrustClient(new Uri(baseUri, UriKind.RelativeOrAbsolute), requestSettings);
        }
    }
}

/*
 * Creates the service clients the setup actions need: the AgentHub client used by
 * ConfigureAgentFoundation, the bootstrap client used by ConfigureInstallSuccess and the
 * unregister client used by UnconfigureAgentFoundation. Those actions create a new client for each
 * use and dispose it themselves.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.Core.ApiClient;
using Obrotro.CloudServices.Registry.Api.Clients;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Trust.Api;
using System;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IClientFactory
    {
        IAgentHubClient CreateAgentHubClient(Uri serviceUri, RequestSettings settings);

        ITrustClient CreateTrustClient(string serviceUri);

        ITrustClient CreateTrustClient(Uri serviceUri, RequestSettings settings);

        ICoreClient CreateCoreClient(string serviceUri);

        IRegistryCustomerTermsOfServiceClient CreateRegistryCustomerTermsOfServiceClient(Uri serviceUri, RequestSettings settings);       

        IBootstrapClient CreateBootstrapClient();

        IUnregisterClient CreateUnregisterClient();
    }
}

/*
 * Builds a new client object on each call for the agent hub, trust, core, registry
 * terms-of-service, bootstrap and unregister services; nothing is cached, so each caller owns the
 * client it receives. The Uri overloads pass the caller's RequestSettings through, which can be
 * the settings with the signing key from ActionBase.GetPrivateKeyRequestSettings.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using System;

  using Obrotro.CloudServices.ServiceRuntime.ApiClient;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
  using Obrotro.CloudServices.AgentHub.ApiClient;
  using Obrotro.CloudServices.Trust.Api;
  using Obrotro.CloudServices.Core.ApiClient;
  using Obrotro.CloudServices.AgentFoundation.Common.Clients;
  using Obrotro.CloudServices.Registry.Api.Clients;

  public sealed class ClientFactory : IClientFactory
  {
    public IAgentHubClient CreateAgentHubClient(Uri serviceUri, RequestSettings settings)
    {
      return new AgentHubClient(serviceUri, settings, null, true);
    }

    /// <summary>
    /// This string overload builds the trust client without any RequestSettings, unlike the Uri
    /// overload below.
    /// </summary>
    public ITrustClient CreateTrustClient(string serviceUri)
    {
      return new TrustClient(serviceUri);
    }

    public ITrustClient CreateTrustClient(Uri serviceUri, RequestSettings settings)
    {
      return new TrustClient(serviceUri, settings, null, true);
    }

    public ICoreClient CreateCoreClient(string serviceUri)
    {
      return new CoreClient(serviceUri, null, true);
    }

    public IRegistryCustomerTermsOfServiceClient CreateRegistryCustomerTermsOfServiceClient(Uri serviceUri, RequestSettings settings)
    {
      return new RegistryCustomerTermsOfServiceClient(serviceUri, settings, null, true);
    }

    public IBootstrapClient CreateBootstrapClient()
    {
      return new BootstrapClient(null);
    }

    public IUnregisterClient CreateUnregisterClient()
    {
      return new UnregisterClient();
    }
  }
}

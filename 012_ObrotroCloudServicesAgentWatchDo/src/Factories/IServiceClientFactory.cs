/*
 * Builds API clients from the settings it holds: a named service client, optionally global, an
 * agent hub client with an optional timeout, and a trust client. Settings is settable, so it can
 * be supplied after the factory exists.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using System;

namespace Obrotro.CloudServices.AgentWatchDog.Factories
{
    public interface IServiceClientFactory
    {
        IAgentWatchDogSettings Settings { get; set; }
        ServiceRuntime.ApiClient.IServiceClient CreateServiceClient(string serviceName, bool global = false);

        AgentHub.ApiClient.IAgentHubClient CreateAgentHubClient(Optional<TimeSpan> timeout = default(Optional<TimeSpan>));

        Trust.Api.ITrustClient GetTrustClient();
    }
}

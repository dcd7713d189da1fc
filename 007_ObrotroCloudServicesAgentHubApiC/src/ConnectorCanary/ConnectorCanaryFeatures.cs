/*
 * Wraps canary features in an Items sequence, which is null until set.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class ConnectorCanaryFeatures
{
    public IEnumerable<ConnectorCanaryFeature> Items { get; set; }
}

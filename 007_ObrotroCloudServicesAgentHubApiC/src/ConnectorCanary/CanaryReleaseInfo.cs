/*
 * Pairs a stable manifest with the new manifests being released, plus a nullable rollback flag and
 * the service profile name.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class CanaryReleaseInfo
{
    public IStableManifest StableManifest { get; set; }

    public IEnumerable<IManifestReleaseInfo> NewManifests { get; set; }

    public bool? RollbackEnabled { get; set; }

    public string ServiceProfileName { get; set; }
}

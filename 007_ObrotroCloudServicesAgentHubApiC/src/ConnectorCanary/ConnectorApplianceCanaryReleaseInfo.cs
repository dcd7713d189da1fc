/*
 * Same shape as CanaryReleaseInfo, except the new manifests are typed as ConnectorNewManifest, so
 * reading them needs no polymorphic resolution.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Collections.Generic;

public sealed class ConnectorApplianceCanaryReleaseInfo
{
    public IStableManifest StableManifest { get; set; }

    public IEnumerable<ConnectorNewManifest> NewManifests { get; set; }

    public bool? RollbackEnabled { get; set; }

    public string ServiceProfileName { get; set; }
}

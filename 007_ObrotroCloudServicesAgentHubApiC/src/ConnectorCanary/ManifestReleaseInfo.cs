/*
 * The lighter IManifestReleaseInfo form, holding an id, a name, canary state and flags.
 * ManifestConverter uses it when no BootstrapperVersion property appears.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class ManifestReleaseInfo : IManifestReleaseInfo
{
    public string Id { get; set; }

    public string Name { get; set; }

    public CanaryStateInfo CanaryStateInfo { get; set; }

    public bool IsHotfix { get; set; }

    public bool IsCritical { get; set; }
}

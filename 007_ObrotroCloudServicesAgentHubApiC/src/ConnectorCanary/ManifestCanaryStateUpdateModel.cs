/*
 * Assigns canary state info to a manifest and carries a previous manifest id alongside it.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class ManifestCanaryStateUpdateModel
{
    public string ManifestId { get; set; }

    public CanaryStateInfo  CanaryStateInfo { get; set; }

    public string PreviousManifestId { get; set; }
}

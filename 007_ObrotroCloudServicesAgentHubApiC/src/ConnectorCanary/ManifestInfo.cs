/*
 * Pairs a manifest name with its manifest type.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class ManifestInfo
{
    public string ManifestName { get; set; }

    public ManifestType ManifestType { get; set; }
}

/*
 * Identifies a manifest version and adds optional hotfix and critical flags.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System.Text.Json.Serialization;

public class CanaryManifestVersionInfo
{
    /// <summary>
    /// Id, name and type map to lower-case JSON names, while the two flags use the serializer's
    /// default naming.
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("type")]
    public ManifestType Type { get; set; }

    public bool? IsHotfix { get; set; }

    public bool? IsCritical { get; set; }
}

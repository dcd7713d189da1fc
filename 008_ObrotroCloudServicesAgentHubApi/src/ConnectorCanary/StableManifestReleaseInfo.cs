/*
 * Stable manifest reduced to its Id, the converter's fallback type.
 */
namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class StableManifestReleaseInfo : IStableManifest
    {
        public string Id { get; set; }
    }
}

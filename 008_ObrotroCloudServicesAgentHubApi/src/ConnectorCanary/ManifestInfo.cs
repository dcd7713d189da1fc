/*
 * Identifies a manifest by name and ManifestType. ManifestName carries Sanitize and ShortString
 * attributes; ManifestType defaults to LegacyWindowsConnector, value 0, which Sample also uses.
 */
using http = System.Net.Http;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ManifestInfo
    {
        [Sanitize][ShortString]
        public string ManifestName { get; set; }

        public ManifestType ManifestType { get; set; }

        internal static ManifestInfo Sample => new ManifestInfo
        {
            ManifestName = "TestManifest",
            ManifestType = ManifestType.LegacyWindowsConnector
        };
    }
}

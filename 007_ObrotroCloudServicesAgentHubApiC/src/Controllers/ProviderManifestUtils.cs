/*
 * Turns JSON text held in ProviderManifest's object-typed Properties and Containers into JsonNode
 * trees. The role-model overload applies this to each manifest, and JsonToProviderManifest
 * deserializes first and then normalizes.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.ApiClient.Controllers
{
    /// <summary>
    /// Utilities methods for convinence with ProviderManifest object parsing
    /// </summary>
    public static class ProviderManifestUtils
    {
        public static ProviderManifest ConvertObjectStringsToJsonNode(this ProviderManifest providerManifest)
        {
            if (providerManifest == null)
            {
                return null;
            }

            // Only string values are parsed. For example, "{\"a\":1}" becomes a JsonObject. Values
            // that are already nodes, or null, are left unchanged. Text that is not valid JSON
            // throws JsonException.
            if (providerManifest.Properties is string propertiesAsNode)
            {
                providerManifest.Properties = JsonSerializer.Deserialize<JsonNode>(propertiesAsNode);
            }
            if (providerManifest.Containers is string containersAsNode)
            {
                providerManifest.Containers = JsonSerializer.Deserialize<JsonNode>(containersAsNode);
            }

            return providerManifest;
        }

        public static ConnectorRoleModel ConvertObjectStringsToJsonNode(this ConnectorRoleModel connectorRolesModel)
        {
            // Manifests is replaced with a new array. Null entries stay null because the manifest
            // overload returns null for them. Unlike that overload, this one expects a non-null
            // model.
            if (connectorRolesModel.Manifests != null)
            {
                connectorRolesModel.Manifests = connectorRolesModel
                    .Manifests
                    .Select(x => x.ConvertObjectStringsToJsonNode())
                    .ToArray();
            }

            return connectorRolesModel;
        }

        public static ProviderManifest JsonToProviderManifest(JsonNode jsonManifest)
        {
            // If deserialization yields a null manifest, the extension's null check returns null
            // instead of throwing.
            var manifest = JsonSerializer.Deserialize<ProviderManifest>(jsonManifest);
            return manifest.ConvertObjectStringsToJsonNode();
        }
    }
}

/*
 * Maps manifest JSON to objects through System.Text.Json attributes whose key names mix lowercase,
 * camelCase and dashed forms. ProviderManifest holds the top-level fields.
 * ProviderManifestContainer describes container settings and ProviderManifestStorage a size and a
 * mapping. ProviderManifests wraps a sequence of manifests. Properties and Containers are typed as
 * object, so their content is left for the caller to interpret rather than mapped to the nested
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class ProviderManifest
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// The getter always returns ConnectorApplianceProvider. With no setter, System.Text.Json
        /// writes this key but ignores it when reading, so a manifest cannot change the value.
        /// </summary>
        [JsonPropertyName("basetype")]
        public ManifestType BaseType => ManifestType.ConnectorApplianceProvider;

        [JsonPropertyName("ishotfix")]
        public bool IsHotfix { get; set; }

        [JsonPropertyName("canarystateinfo")]
        public CanaryStateInfo CanaryStateInfo { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("lastCommit")]
        public string LastCommit { get; set; }

        /// <summary>
        /// Non-nullable, so a manifest without this key leaves the default DateTime.MinValue in
        /// place.
        /// </summary>
        [JsonPropertyName("releaseDate")]
        public DateTime ReleaseDate { get; set; }

        [JsonPropertyName("platformVersion")]
        public string PlatformVersion { get; set; }

        /// <summary>
        /// DependsOn and LegacyDependsOn are filled from separate keys and nothing in this class
        /// combines them, so a caller that wants every dependency reads both.
        /// </summary>
        [JsonPropertyName("dependsOn")]
        public IEnumerable<string> DependsOn { get; set; }

        /// <summary>
        /// Set only when reading, so a manifest that still uses the legacy key keeps its list.
        /// </summary>
        [Obsolete("Use dependsOn instead of depends-on")]
        [JsonPropertyName("depends-on")]
        [JsonInclude]
        public IEnumerable<string> LegacyDependsOn { get; private set; }

        /// <summary>
        /// Properties and Containers are object-typed, and System.Text.Json fills such a property
        /// with a JsonElement when reading, so callers inspect that element rather than casting to
        /// a model type.
        /// </summary>
        [JsonPropertyName("properties")]
        public Object Properties { get; set; }

        [JsonPropertyName("containers")]
        public Object Containers { get; set; }

    }

    /// <summary>
    /// Describes one container entry with dashed keys such as cap-add; the three int? settings stay
    /// null when their key is absent.
    /// </summary>
    public sealed class ProviderManifestContainer
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("pullImage")]
        public string PullImage { get; set; }

        [JsonPropertyName("runImage")]
        public string RunImage { get; set; }

        [JsonPropertyName("ports")]
        public IEnumerable<string> Ports { get; set; }

        [JsonPropertyName("environment")]
        public IEnumerable<string> Environment { get; set; }

        [JsonPropertyName("cap-add")]
        public IEnumerable<string> Capabilities { get; set; }

        [JsonPropertyName("cpu-shares")]
        public int? CpuShares { get; set; }

        [JsonPropertyName("mem-reservation")]
        public int? MemoryReservation { get; set; }

        [JsonPropertyName("stop-grace-period")]
        public int? StopGracePeriod { get; set; }
    }

    /// <summary>
    /// Pairs a size in MiB with a docker mapping string under camelCase keys.
    /// </summary>
    public sealed class ProviderManifestStorage
    {
        [JsonPropertyName("sizeMib")]
        public int SizeMib { get; set; }

        [JsonPropertyName("dockerMapping")]
        public string DockerMapping { get; set; }
    }

    /// <summary>
    /// Has no JSON attribute, so Items is matched by its property name unless the serializer
    /// options set a naming policy.
    /// </summary>
    public sealed class ProviderManifests
    {
        public IEnumerable<ProviderManifest> Items { get; set; }
    }
}

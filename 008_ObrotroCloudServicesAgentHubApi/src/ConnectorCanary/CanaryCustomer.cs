/*
 * Defines the request and response shapes for canary rollout of connector manifests: per-customer
 * canary records, state updates, manifest version info, release info, state settings with an
 * optional percentage, and per-state customer counts. Each type is a plain settable property bag
 * with no behaviour. Each `Sample` property uses `=>`, so every read builds a fresh object, and
 * values from `Guid.NewGuid()` differ between reads.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    /// <summary>
    /// Several fields are nullable (`HotFix`, `IsCritical`), so null stays distinct from false when
    /// a value was never supplied.
    /// </summary>
    public sealed class CanaryCustomer
    {
        public string CustomerId { get; set; }
        public ConnectorManifest ConnectorManifest { get; set; }
        public CanaryStates CanaryState { get; set; }
        public bool? HotFix { get; set; }
        public bool? IsCritical { get; set; }
        public string ServiceProfileName { get; set; }

        /// <summary>
        /// The sample gives one feature with `Enabled = false`. `ManifestId`, `ManifestType`,
        /// `ManifestName` and `ManifestExtendedData` are left at their defaults there.
        /// </summary>
        public IEnumerable<ConnectorCustomerFeature> Features { get; set; }

        public string ManifestId { get; set; }
        public ManifestType ManifestType { get; set; }
        public string ManifestName { get; set; }
        public ProviderManifest ManifestExtendedData { get; set; }

        internal static CanaryCustomer Sample => new CanaryCustomer
        {
            CustomerId = "customer1",
            ConnectorManifest = new ConnectorManifest
            {
                Id = Guid.NewGuid().ToString(),
                ComponentsVersion = "1.0.0.0",
                BootstrapperVersion = "2.0.0.0",
                Description = "test"
            },
            CanaryState = CanaryStates.Normal,
            HotFix = false,
            Features = new List<ConnectorCustomerFeature>
            {
                new ()
                {
                    Name = "featureX",
                    Enabled = false,
                }
            }
        };
    };

    /// <summary>
    /// Carries only the target canary state. An omitted value binds to the enum's default rather
    /// than null.
    /// </summary>
    public sealed class CanaryCustomerUpdateModel
    {
        public CanaryStates CanaryState { get; set; }
        internal static CanaryCustomerUpdateModel Sample => new CanaryCustomerUpdateModel
        {
            CanaryState = CanaryStates.Normal
        };
    }

    /// <summary>
    /// `id`, `name` and `type` are pinned to lower-case JSON names. `IsHotfix` and `IsCritical`
    /// have no explicit name, so the serializer's own naming settings decide theirs.
    /// </summary>
    public class CanaryManifestVersionInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public ManifestType Type { get; set; }
        public bool? IsHotfix { get; set; }
        public bool? IsCritical { get; set; }
    }

    public sealed class CanaryReleaseInfo
    {
        /// <summary>
        /// The property is typed by interface, so any manifest implementing it fits; the sample
        /// assigns a `ConnectorManifest`.
        /// </summary>
        public IStableManifest StableManifest { get; set; }
        /// <summary>
        /// A `List&lt;ConnectorNewManifest&gt;` can be assigned here only because
        /// `IEnumerable&lt;T&gt;` is covariant and the element type is a reference type
        /// implementing `IManifestReleaseInfo`.
        /// </summary>
        public IEnumerable<IManifestReleaseInfo> NewManifests { get; set; }
        public bool? RollbackEnabled { get; set; }
        public string ServiceProfileName { get; set; }
        internal static CanaryReleaseInfo Sample => new CanaryReleaseInfo
        {
            StableManifest = ConnectorManifest.Sample,
            NewManifests = new List<ConnectorNewManifest>
            {
                new ()
                {
                    Id = Guid.NewGuid().ToString()
                }
            },
            RollbackEnabled = false
        };
    }

    public sealed class CanaryStateInfo
    {
        /// <summary>
        /// `State` is a non-nullable enum, so an omitted value binds to the enum's default rather
        /// than null.
        /// </summary>
        [Required]
        public CanaryStates State { get; set; }

        /// <summary>
        /// A null `Percentage` passes `Range`. The sample's 10 is accepted, and 101 or -1 would be
        /// rejected.
        /// </summary>
        [Range(0, 100)]
        public int? Percentage { get; set; }

        internal static CanaryStateInfo Sample => new CanaryStateInfo
        {
            State = CanaryStates.Normal,
            Percentage = 10
        };
    }

    /// <summary>
    /// `State` is a plain string here rather than the `CanaryStates` enum, so any text round-trips.
    /// `Customers` is a count, 10 in the sample.
    /// </summary>
    public sealed class CanaryStateSummary
    {
        public string State { get; set; }
        public int Customers { get; set; }
        internal static CanaryStateSummary Sample => new CanaryStateSummary
        {
            State = "OptIn",
            Customers = 10
        };
    }
}

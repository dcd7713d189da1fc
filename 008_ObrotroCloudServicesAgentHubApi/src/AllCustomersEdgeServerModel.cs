/*
 * Flattens one edge server's state across customers into a read model: identity, placement,
 * versions, upgrade status, timestamps and flags. Three status properties are strings bound by
 * CustomEnum to the VersionState, UpgradingStatus and FailedUpgradeReason enums, and Sample fills
 * them with enum member names through ToString. The date properties are nullable, so a missing
 * contact or upgrade time can stay null.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class AllCustomersEdgeServerModel
    {
        public string Id { get; set; }

        public string Customer { get; set; }

        public string Fqdn { get; set; }

        public string Role { get; set; }

        public string WindowsSid { get; set; }

        public string Location { get; set; }

        public string ConnectorType { get; set; }

        public string CurrentVersion { get; set; }

        public string ExpectedVersion { get; set; }

        /// <summary>
        /// Holds an enum member name such as "Normal" as text, not the numeric enum value.
        /// </summary>
        [CustomEnum(typeof(VersionState))]
        public string VersionState { get; set; }

        public string UpgradingVersion { get; set; }

        [CustomEnum(typeof(UpgradingStatus))]
        public string UpgradingStatus { get; set; }

        /// <summary>
        /// Unlike the other two CustomEnum properties, this one passes Required = false, so it is
        /// the only status string declared optional.
        /// </summary>
        [CustomEnum(typeof(FailedUpgradeReason), Required = false)]
        public string FailedUpgradeReason { get; set; }

        public DateTime? LastContactDate { get; set; }

        public DateTime? LastUpgradeDate { get; set; }

        public DateTime? LastUpgradeCompletedDate { get; set; }

        /// <summary>
        /// Plain bools, so an unset value reads as false rather than null, unlike the nullable
        /// dates.
        /// </summary>
        public bool InMaintenance { get; set; }

        public bool UpgradeDisabled { get; set; }

        public DateTime? LeaseEndDateTime { get; set; }

        public string Geo { get; set; }

        internal static AllCustomersEdgeServerModel Sample
        {
            get
            {
                // The Api. prefix is needed because inside this class the bare name VersionState
                // binds to the string property, not the enum type. UpgradingStatus and
                // FailedUpgradeReason work the same way.
                return new AllCustomersEdgeServerModel
                {
                    Customer = "acme",
                    Id = "25892e17-80f6-415f-9c65-7395632f0223",
                    Fqdn = "acme.test.com",
                    Role = "UnifiedDefault",
                    Location = "Fort Lauderdale",
                    ConnectorType = "Windows",
                    CurrentVersion = "1.0.0.0",
                    ExpectedVersion = "1.1.0.0",
                    VersionState = Api.VersionState.Normal.ToString(),
                    UpgradingVersion = "1.1.0.0",
                    UpgradingStatus = Api.UpgradingStatus.Upgraded.ToString(),
                    FailedUpgradeReason = Api.FailedUpgradeReason.Unknown.ToString(),
                    LastContactDate = DateTime.MinValue,
                    LastUpgradeDate = DateTime.MinValue,
                    LastUpgradeCompletedDate = DateTime.MinValue,
                    InMaintenance = true,
                    LeaseEndDateTime = DateTime.MinValue,
                    UpgradeDisabled = false,
                    Geo = "US"
                };
            }
        }
    }
}

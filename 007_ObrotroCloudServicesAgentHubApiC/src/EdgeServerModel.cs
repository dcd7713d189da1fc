/*
 * Describes one edge server as flat settable properties. They cover identity and location strings,
 * status, current, expected and upgrading version details, an upgrade failure reason, maintenance
 * and upgrade flags, and a connector type. The four timestamps are nullable DateTime values, so an
 * unset date is null rather than DateTime.MinValue, while the two bool flags read false until
 * assigned.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerModel
    {
        public string Id { get; set; }
        public string Fqdn { get; set; }
        public string Role { get; set; }
        public string WindowsSid { get; set; }
        public string Location { get; set; }
        public string Status { get; set; }
        public string CurrentVersion { get; set; }
        public string CurrentBootstrapperVersion { get; set; }
        public string ExpectedVersion { get; set; }
        public string ExpectedBootStrapperVersion { get; set; }
        public string VersionState { get; set; }
        public string UpgradingVersion { get; set; }
        public string UpgradingStatus { get; set; }
        public string FailedUpgradeReason { get; set; }
        public DateTime? LastUpgradeDate { get; set; }
        public DateTime? LastUpgradeCompletedDate { get; set; }
        public DateTime? LastContactDate { get; set; }
        public DateTime? LeaseEndDateTime { get; set; }
        public bool InMaintenance { get; set; }
        public bool UpgradeDisabled { get; set; }
        public ConnectorType ConnectorType { get; set; }
    }
}

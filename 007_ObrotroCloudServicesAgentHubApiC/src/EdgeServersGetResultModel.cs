/*
 * Lists one edge server's identity, location, version fields, status and connector type as
 * settable properties. They are a subset of EdgeServerModel, without its upgrading, failure-reason
 * and last-upgrade fields. LeaseEndDateTime and LastContactDate are nullable, so null marks a
 * missing date, while InMaintenance and UpgradeDisabled read false until assigned.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServersGetResultModel
    {
        public string Id { get; set; }
        public string Fqdn { get; set; }
        public string Role { get; set; }
        public string WindowsSid { get; set; }
        public string Location { get; set; }
        public string CurrentVersion { get; set; }
        public string CurrentBootstrapperVersion { get; set; }
        public string ExpectedVersion { get; set; }
        public string ExpectedBootStrapperVersion { get; set; }
        public string VersionState { get; set; }
        public bool InMaintenance { get; set; }
        public DateTime? LeaseEndDateTime { get; set; }
        public bool UpgradeDisabled { get; set; }
        public ConnectorType ConnectorType { get; set; }
        public string Status { get; set; }
        public DateTime? LastContactDate { get; set; }
    }
}

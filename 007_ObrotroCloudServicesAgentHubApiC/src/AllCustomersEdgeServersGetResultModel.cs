using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// One page of connector machines across all customers.
    /// </summary>
    public sealed class AllCustomersEdgeServersGetResultModel
    {
        public IEnumerable<AllCustomersEdgeServerModel> Items { get; set; }

        /// <summary>
        /// Continuation token for the next page; null on the last page.
        /// </summary>
        public string NextToken { get; set; }

        public int Count { get; set; }
    }

    /// <summary>
    /// Cross-customer view of one connector machine; each row carries its Customer.
    /// </summary>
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
        public string VersionState { get; set; }
        public string UpgradingVersion { get; set; }
        public string UpgradingStatus { get; set; }
        public string FailedUpgradeReason { get; set; }
        public DateTime? LastContactDate { get; set; }
        public DateTime? LastUpgradeDate { get; set; }
        public DateTime? LastUpgradeCompletedDate { get; set; }
        public bool InMaintenance { get; set; }
        public bool UpgradeDisabled { get; set; }
        public DateTime? LeaseEndDateTime { get; set; }
        public string Geo { get; set; }
    }
}

/*
 * Result types for batch entitlement queries: a paged collection whose items extend
 * EntitlementResultModel with a customer summary, the requesting user and trial survey answers.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// Empty subclass that fixes the generic ResultCollection to one concrete item type.
    /// </summary>
    public class BatchEntitlementCollection : ResultCollection<BatchEntitlementResultModel>
    {
    }

    public sealed class BatchEntitlementCustomer
    {
        public string DisplayName { get; set; }

        public string Id { get; set; }

        public string OrgId { get; set; }

        public string Geo { get; set; }
    }

    public sealed class BatchEntitlementResultModel : EntitlementResultModel
    {
        public BatchEntitlementCustomer Customer { get; set; }

        public string RequestedByUserId { get; set; }

        public string RequestedByUserPrincipal { get; set; }

        public IDictionary<string, string> TrialSurveyDetails { get; set; }
    }
}

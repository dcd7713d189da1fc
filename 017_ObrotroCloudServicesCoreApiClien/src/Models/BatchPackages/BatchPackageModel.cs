/*
 * Carries one batch package as plain properties: its order and SKU, a start and end date,
 * entitlement type and quantity, who requested and approved it, the customer, its entitlements,
 * trial survey details and state.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Core.ApiClient;

namespace Obrotro.CloudServices.Core.ApiClient.Models.BatchPackages
{
    public class BatchPackageModel
    {
        public string Id { get; set; }
        public string OrderId { get; set; }
        public string PackageSku { get; set; }
        public string DisplayName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// An unset value is 0, which is ProductionTrial, not Undefined (Int32.MaxValue).
        /// </summary>
        public EntitlementType Type { get; set; }
        public int Quantity { get; set; }
        public string RequestedByUserId { get; set; }
        public string RequestedByUserPrincipal { get; set; }
        public bool Approved { get; set; }
        public string ApprovedByUserId { get; set; }
        public string ApprovedByUserPrincipal { get; set; }
        public BatchPackageCustomerModel Customer { get; set; }
        public BatchPackageEntitlementModel[] Entitlements { get; set; }
        public IDictionary<string, string> TrialSurveyDetails { get; set; }
        /// <summary>
        /// Likewise defaults to Creating when not assigned, since Creating is 0.
        /// </summary>
        public EntitlementState State { get; set; }
    }
}

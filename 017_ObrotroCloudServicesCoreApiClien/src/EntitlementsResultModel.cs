/*
 * Read models for entitlements: a page of results with a continuation token and count, the
 * entitlement itself with trial, approval, order and delivery details, and the events recorded
 * against it.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class EntitlementsResultModel
    {
        public IEnumerable<EntitlementResultModel> Items { get; set; }

        /// <summary>
        /// EntitlementFilter.ToParameters sends nextToken only when it is non-empty, so passing
        /// back a null or empty token here produces a request without one.
        /// </summary>
        public string NextToken { get; set; }

        public int Count { get; set; }
    }

    public class BatchEntitlementEventResultModel
    {
        public string EventId { get; set; }

        public DateTime Occurred { get; set; }

        public string EventType { get; set; }

        public string PerformedByUserId { get; set; }

        public string PerformedByUserPrincipal { get; set; }
    }

    public class EntitlementResultModel
    {
        public string Id { get; set; }

        public string ServiceName { get; set; }

        public string CustomerId { get; set; }

        /// <summary>
        /// Both dates are nullable here, while the create models use plain DateTime, so a result
        /// can lack a start or an end.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public EntitlementType Type { get; set; }

        public EntitlementState State { get; set; }

        public string ProductSKU { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Several values per entitlement are possible, unlike the single GalnozoSerialNumber
        /// below.
        /// </summary>
        public IEnumerable<string> SerialNumbers { get; set; }

        public string PackageSKU { get; set; }

        public string PackageId { get; set; }

        public EntitlementTrialType TrialType { get; set; }

        public IEnumerable<EntitlementTrialAction> TrialEntitlementActions { get; set; }

        public IEnumerable<string> Errors { get; set; }

        public bool Approved { get; set; }

        public string ApprovedByUserId { get; set; }

        public string ApprovedByUserPrincipal { get; set; }

        public string GalnozoSerialNumber { get; set; }

        /// <summary>
        /// Nullable, so an absent value is distinct from false.
        /// </summary>
        public bool? Unrehydratable { get; set; }

        public string OrderId { get; set; }

        public DeliveryState DeliveryState { get; set; }

        public EntitlementAction CurrentAction { get; set; }

        public IEnumerable<BatchEntitlementEventResultModel> Events { get; set; }
    }
}

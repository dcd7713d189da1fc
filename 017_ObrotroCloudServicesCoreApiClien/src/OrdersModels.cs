/*
 * Models for orders: a create request nesting packages, each with its own dates, quantity, serial
 * number and entitlements, a result that returns packages as PackageResultModel, and an update
 * request for approval, customer and end date.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class OrderCreateModel
    {
        public EntitlementAction Action { get; set; }

        public string OrderId { get; set; }

        public string PurchaseOrderId { get; set; }

        public string OrgId { get; set; }

        public string CustomerId { get; set; }

        public string ContactEmail { get; set; }

        /// <summary>
        /// Each element is an OrderPackageCreateModel whose Entitlements reuse
        /// PackageEntitlementCreateModel, so an order is built three levels deep.
        /// </summary>
        public OrderPackageCreateModel[] Packages { get; set; }

        public string UserId { get; set; }

        public string Principal { get; set; }
    }

    public class OrderPackageCreateModel
    {
        public string PackageId { get; set; }

        public string PackageSKU { get; set; }

        public string DisplayName { get; set; }

        public EntitlementType EntitlementType { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int Quantity { get; set; }

        public string SerialNumber { get; set; }

        public IEnumerable<PackageEntitlementCreateModel> Entitlements { get; set; }
    }

    public class OrderResultModel
    {
        public EntitlementAction Action { get; set; }

        public string OrderId { get; set; }

        public string PurchaseOrderId { get; set; }

        public string OrgId { get; set; }

        public string CustomerId { get; set; }

        public string ContactEmail { get; set; }

        public IEnumerable<PackageResultModel> Packages { get; set; }
    }

    public class OrderUpdateModel
    {
        /// <summary>
        /// Non-nullable, so an update that never sets it still carries false, while EndDate can
        /// stay null.
        /// </summary>
        public bool Approved { get; set; }
        
        public string CustomerId { get; set; }
        
        public DateTime? EndDate { get; set; }

        public string UserId { get; set; }

        public string Principal { get; set; }
    }
}

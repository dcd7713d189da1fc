/*
 * Models for packages and products. PackageCreateModel extends OrderPackageCreateModel with the
 * order-level Action, OrderId, OrgId and ContactEmail, so one package can be sent with its order
 * context; result models return packages with their entitlements, and product models carry SKU,
 * service name, display name and type.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Core.ApiClient.Models;


namespace Obrotro.CloudServices.Core.ApiClient
{
    public class PackageCreateModel : OrderPackageCreateModel
    {
        public EntitlementAction Action { get; set; }

        public string OrderId { get; set; }

        public string OrgId { get; set; }

        public string ContactEmail { get; set; }
    }

    public class PackageEntitlementCreateModel
    {
        public string ProductSKU { get; set; }

        public string GalnozoSerialNumber { get; set; }

        /// <summary>
        /// Plain int, so an unset order item id reads 0.
        /// </summary>
        public int OrderItemId { get; set; }

        public string OrderId { get; set; }

        /// <summary>
        /// Nullable here; EntitlementCreateModel hides it with a non-nullable Action of the same
        /// name.
        /// </summary>
        public EntitlementAction? Action { get; set; }
    }

    public class PackagesResultModel
    {
        public IEnumerable<PackageResultModel> Items { get; set; }
    }

    public class PackageResultModel
    {
        public string Id { get; set; }

        public string OrderId { get; set; }

        public string OrgId { get; set; }

        public string ContactEmail { get; set; }

        public string PackageSKU { get; set; }

        public string DisplayName { get; set; }

        public EntitlementType EntitlementType { get; set; }

        /// <summary>
        /// Nullable on results, whereas the create side uses plain DateTime, which reads
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int Quantity { get; set; }

        public IEnumerable<PackageEntitlementResultModel> Entitlements { get; set; }
    }

    public class PackageEntitlementResultModel
    {
        public string Id { get; set; }

        public EntitlementState State { get; set; }

        public string ProductSKU { get; set; }

        public EntitlementType Type { get; set; }

        public string ServiceName { get; set; }

        public IEnumerable<string> SerialNumbers { get; set; }

        public string GalnozoSerialNumber { get; set; }

        public IEnumerable<string> Errors { get; set; }
    }

    public class ProductCreateModel
    {
        public string ProductSKU { get; set; }

        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public EntitlementType Type { get; set; }
    }

    public class ProductResultModel
    {
        public string ProductSKU { get; set; }

        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public EntitlementType Type { get; set; }
    }

    public class ProductsResultModel
    {
        public IEnumerable<ProductResultModel> Items { get; set; }
    }

    public class ProductUpdateModel
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// Nullable, unlike Type on the create and result models, so an update can carry no type at
        /// all; DisplayName can likewise be left null.
        /// </summary>
        public EntitlementType? Type { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Orders
{
    /// <summary>
    /// Outcome of triggering an order notification.
    /// </summary>
    public sealed class OrderNotificationResultModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="OrderNotificationResultModel"/> is success.
        /// </summary>
        /// <value>
        ///   <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool Success { get; set; }
    }

    /// <summary>
    /// Object used when triggering a package entitlement notification.
    /// </summary>
    public sealed class OrderNotificationTriggerModel
    {
        /// <summary>
        /// Gets or sets the organization id.
        /// </summary>
        /// <value>
        /// The organization id.
        /// </value>
        public string OrgId { get; set; }

        /// <summary>
        /// Gets or sets the customer id.
        /// </summary>
        /// <value>
        /// The customer id.
        /// </value>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the contact email.
        /// </summary>
        /// <value>
        /// The contact email.
        /// </value>
        public string ContactEmail { get; set; }

        /// <summary>
        /// Gets or sets the license code.
        /// This value can not contain only non-alphanumeric characters.
        /// </summary>
        /// <value>
        /// The license code.
        /// </value>
        public string LicenseCode { get; set; }

        /// <summary>
        /// Gets or sets the license allocation link.
        /// </summary>
        /// <value>
        /// The license allocation link.
        /// </value>
        public string LicenseAllocationLink { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a reminderemail notification.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a reminderemail; otherwise, <c>false</c>.
        /// </value>
        public bool IsReminderEmail { get; set; }
    }

    /// <summary>
    /// Wrapper for the list of placed orders.
    /// </summary>
    public class OrdersPlacedResultModel
    {
        public IEnumerable<OrdersPlacedModel> OrdersPlaced { get; set; }
    }

    /// <summary>
    /// One placed order. StartDate is not nullable, so a missing value deserializes to
    /// DateTime.MinValue.
    /// </summary>
    public class OrdersPlacedModel
    {
        public string OrderId { get; set; }

        /// <summary>
        /// Not nullable; defaults to DateTime.MinValue when absent.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Optional purchase order reference kept as a string.
        /// </summary>
        public string PurchaseOrderId { get; set; }

        /// <summary>
        /// Same link field as on the notification trigger model.
        /// </summary>
        public string LicenseAllocationLink { get; set; }

        /// <summary>
        /// The packages entitled by this order.
        /// </summary>
        public IEnumerable<PackageModel> Packages { get; set; }
    }

    /// <summary>
    /// Package entitled by an order. Both dates are non-nullable, so a missing date reads as
    /// DateTime.MinValue, not null.
    /// </summary>
    public class PackageModel
    {
        /// <summary>
        /// SKU of Package being entitled
        /// </summary>
        public string PackageSKU { get; set; }
        
        /// <summary>
        /// Friendly Name as rendered for entitilement purpose
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Packages allocated.
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Date of Package availability
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// End date for packages entitled
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// List of Services that part of package
        /// </summary>
        public IEnumerable<string> Services { get; set; }

        /// <summary>
        /// Product details, alongside the plain service names in Services.
        /// </summary>
        public IEnumerable<ProductResultModel> Products { get; set; }
    }
}

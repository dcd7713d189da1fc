using System;

namespace Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages
{
    /// <summary>
    /// Trial action to apply to an entitlement. EndDate is nullable, so leaving it out sends no end
    /// date with the action.
    /// </summary>
    public class EntitlementUpdateTrialPackageModel
    {
        public EntitlementTrialAction Action { get; set; }
        public DateTime? EndDate { get; set; }
    }

    /// <summary>
    /// Body for creating a trial package. The nullable flags and defaults can be omitted; Type is a
    /// non-nullable enum and is always sent.
    /// </summary>
    public class TrialPackageCreateModel
    {
        public string PackageSKU { get; set; }
        public string DisplayName { get; set; }
        public string ServiceRequested { get; set; }
        public string ServiceRequestedProductSKU { get; set; }
        public bool? ApprovalRequired { get; set; }
        public int? DefaultDurationDays { get; set; }
        public int? DefaultQuantity { get; set; }
        public EntitlementType Type { get; set; }
        public TrialPackageIncludedServiceCreateModel[] IncludedServices { get; set; }
        /// <summary>
        /// Nullable here, as in the update model, so callers can leave the B2 check unset.
        /// </summary>
        public bool? B2CheckNeeded { get; set; }

        //The Resalable flag determines whether a Trial package appears on the Buy button in the portal.
        public bool? Resalable { get; set; }
        /// <summary>
        /// Nullable so the sales approval requirement can be left unset on create.
        /// </summary>
        public bool? RequireSalesApproval { get; set; }
    }

    /// <summary>
    /// Included service as returned for a package. ETag is internal, so callers outside this
    /// assembly cannot set or read it.
    /// </summary>
    public class TrialPackageIncludedService
    {
        internal string ETag { get; set; }

        public string PackageId { get; set; }

        public string ServiceName { get; set; }

        public string ProductSku { get; set; }
    }

    /// <summary>
    /// Included service as sent on create and update: only the service name and product SKU, with
    /// no package id or ETag.
    /// </summary>
    public class TrialPackageIncludedServiceCreateModel
    {
        public string ServiceName { get; set; }
        public string ProductSku { get; set; }
    }

    /// <summary>
    /// Trial package as returned. Unlike the create model, ApprovalRequired is a plain bool, so a
    /// missing value reads as false.
    /// </summary>
    public class TrialPackageResultModel
    {
        /// <summary>
        /// Gets or sets the package SKU.
        /// </summary>
        /// <value>
        /// The package sku.
        /// </value>
        public string PackageSKU { get; set; }

        /// <summary>
        /// Gets or sets the package id.
        /// </summary>
        /// <value>
        /// The package id.
        /// </value>
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the default eula display name.
        /// </summary>
        /// <value>
        /// The default eula display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name of the service requested.
        /// </summary>
        /// <value>
        /// The name of the service requested.
        /// </value>
        public string ServiceRequested { get; set; }

        /// <summary>
        /// Gets or sets the product SKU of the service.
        /// </summary>
        /// <value>
        /// The product SKU of the service.
        /// </value>
        public string ServiceRequestedProductSKU { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [approval required].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [approval required]; otherwise, <c>false</c>.
        /// </value>
        public bool ApprovalRequired { get; set; }

        /// <summary>
        /// Gets or sets the default duration days.
        /// </summary>
        /// <value>
        /// The default duration days.
        /// </value>
        public int? DefaultDurationDays { get; set; }

        /// <summary>
        /// Gets or sets the default quantity.
        /// </summary>
        /// <value>
        /// The default quantity.
        /// </value>
        public int? DefaultQuantity { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public EntitlementType Type { get; set; }

        /// <summary>
        /// Gets or sets the included services.
        /// </summary>
        /// <value>
        /// The included services.
        /// </value>
        public TrialPackageIncludedService[] IncludedServices { get; set; }

        /// <summary>
        /// Gets or sets the checkb2 required flag.
        /// </summary>
        /// <value>
        /// The checkb2 required flag.
        /// </value>
        public bool? B2CheckNeeded { get; set; }

        //The Resalable flag determines whether a Trial package appears on the Buy button in the portal.
        public bool? Resalable { get; set; }
        /// <summary>
        /// Nullable, so a package returned without this value reads as null rather than false.
        /// </summary>
        public bool? RequireSalesApproval { get; set; }
    }

    /// <summary>
    /// Wrapper for a list of trial packages.
    /// </summary>
    public class TrialPackagesResultModel
    {
        public System.Collections.Generic.IEnumerable<TrialPackageResultModel> Items { get; set; }
    }

    /// <summary>
    /// Partial update of a trial package. Every flag and default is nullable, so a field left null
    /// can be omitted from the request. Package SKU and Type are absent and cannot be changed here.
    /// </summary>
    public class TrialPackageUpdateModel
    {
        public string DisplayName { get; set; }
        public bool? ApprovalRequired { get; set; }
        public int? DefaultDurationDays { get; set; }
        public int? DefaultQuantity { get; set; }
        public TrialPackageIncludedServiceCreateModel[] IncludedServices { get; set; }
        /// <summary>
        /// Nullable so an update can leave the B2 check flag untouched.
        /// </summary>
        public bool? B2CheckNeeded { get; set; }

        //The Resalable flag determines whether a Trial package appears on the Buy button in the portal.
        public bool? Resalable { get; set; }
        /// <summary>
        /// Nullable so an update can leave the sales approval flag untouched.
        /// </summary>
        public bool? RequireSalesApproval { get; set; }
    }
}

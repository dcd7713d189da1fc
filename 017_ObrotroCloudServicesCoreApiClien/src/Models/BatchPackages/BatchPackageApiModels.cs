/*
 * Data contracts for batch packages: a result collection of package models, the customer a batch
 * belongs to, and per-entitlement details with their event history.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.BatchPackages
{
    public class BatchPackageCollection : ResultCollection<BatchPackageModel>
    {
    }

    public class BatchPackageCustomerModel
    {
        public string Id { get; set; }

        public string OrgId { get; set; }

        public string DisplayName { get; set; }
    }

    public class BatchPackageEntitlementEventModel
    {
        public string EventId { get; set; }
        public System.DateTime Occurred { get; set; }
        public string EventType { get; set; }
        public string PerformedByUserId { get; set; }
        public string PerformedByUserPrincipal { get; set; }
    }

    /// <summary>
    /// Arrays such as SerialNumbers, Errors and Events default to null when not set, so readers
    /// should check them before use.
    /// </summary>
    public class BatchPackageEntitlementModel
    {
        public string Id { get; set; }
        public string ProductSku { get; set; }
        public string ServiceName { get; set; }
        /// <summary>
        /// State and TrialType use enums from the parent ApiClient namespace, referenced by full
        /// name.
        /// </summary>
        public Obrotro.CloudServices.Core.ApiClient.EntitlementState State { get; set; }
        public string GalnozoSerialNumber { get; set; }
        public string[] SerialNumbers { get; set; }
        public string[] Errors { get; set; }
        public Obrotro.CloudServices.Core.ApiClient.EntitlementTrialType TrialType { get; set; }
        public BatchPackageEntitlementEventModel[] Events { get; set; }
    }
}

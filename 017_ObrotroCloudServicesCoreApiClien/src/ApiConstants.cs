using System;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// Trial and production kinds, each with a partner variant; values are positional from zero.
    /// </summary>
    public enum EntitlementType
    {
        ProductionTrial,
        Production,
        PartnerProductionTrial,
        PartnerProduction,
        Default,
        /// <summary>
        /// Undefined is pinned to Int32.MaxValue so members added above it keep their numbers and
        /// never collide with it; the same rule holds for every enum in this file.
        /// </summary>
        Undefined = Int32.MaxValue
    }


    /// <summary>
    /// Lifecycle state of an entitlement, with a failed state kept beside each of create, update,
    /// cancel and delete.
    /// </summary>
    public enum EntitlementState
    {
        Creating,
        Denied,
        CreateFailed,
        Done,
        Expired,
        Updating,
        UpdateFailed,
        Cancelling,
        Cancelled,
        CancelFailed,
        Invalid,
        Deleting,
        DeleteFailed,
        /// <summary>
        /// Members are numbered by position from zero, so inserting or reordering states changes
        /// stored or serialized numeric values; add new states just before Undefined.
        /// </summary>
        Undefined = Int32.MaxValue
    }

    /// <summary>
    /// Currently used in the entitlements galnozo delivery state
    /// </summary>
    public enum DeliveryState
    {
        Stored,
        Pending,
        ProductionFulfilled,
        Done,
        Undefined = Int32.MaxValue
    }

    /// <summary>
    /// Currently not being used, but potentially used in the future to replace the notification 
    /// event code (galnozo state change subscription vs galnozo event action)
    /// </summary>
    public enum EntitlementAction
    {
        None,
        Deliver,
        Cancel,
        Extend,
        Expire,
        Delete,
        Deleted,
        Update,
        Undefined = Int32.MaxValue
    }

    /// <summary>
    /// Currently not used, but will be used when account correction tool is changed to use 
    /// trial types for forced conversion of trial packages
    /// </summary>
    public enum EntitlementTrialType
    {
        None,
        Requested,      // trial was purposefully requested through customer portal
        Included,       // trial is part of another bundle (account created)
        Undefined = Int32.MaxValue
    }

    /// <summary>
    /// Says which kind of identifier a lookup value holds, so one string can be resolved to
    /// entitlements.
    /// </summary>
    public enum EntitlementIdentifierType
    {
        EntitlementId,  // GALNOZO Service Instance or ServiceRequestId when customer is created plus Obrotro Part No (Source System Part No)
        GalnozoSerialNumber,// GALNOZO Serial Number
        PackageId,      // Supplied ID for locating packages - either from entitlement or batch service
        OrderId,        // Supplied orderId which in turn maps to all of the entitlements
        Undefined = Int32.MaxValue
    }

    public enum CoreNotificationType
    {
        None,
        CustomerWillBeDeleted,
        CustomerDeleted,
        Undefined = Int32.MaxValue
    }
}

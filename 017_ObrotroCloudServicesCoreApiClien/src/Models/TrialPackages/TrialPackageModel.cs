/*
 * Enums for entitlement trial actions and trial types. Both start at None = 0, so an unset field
 * reads as None.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages
{
    public enum EntitlementTrialAction
    {
        None = 0,
        Approve,
        Extend,
        Cancel,
        Undefined = int.MaxValue
    }

    public enum EntitlementTrialType
    {
        None = 0,
        Requested,
        Included,
        Undefined = int.MaxValue
    }
}

/*
 * Lists the kinds of change an event can report. Members are numbered from Unknown at zero in
 * declaration order, so inserting one mid-list shifts every later value. Undefined is pinned to
 * int.MaxValue.
 */
namespace Obrotro.CloudServices.Registry.Api
{
    public enum ChangeEventsChangeType
    {
        Unknown,
        Create,
        Update,
        Delete,
        HealthDataRequest,
        HealthDataResponse,
        Heartbeat,
        FulfilledEntitlement,
        PendingEntitlement,
        ExpiredEntitlement,
        UpdateEntitlement,
        Count,
        Login,
        ConnectorRollout,
        StartCreate,
        StartUpdate,
        StartDelete,
        StartCreateFromRecovery,
        CreateFromRecovery,
        Undefined = int.MaxValue
    }
}

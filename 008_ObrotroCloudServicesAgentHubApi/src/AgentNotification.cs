/*
 * Enumerations for agent notifications: a category naming what happened to a connector or its
 * update, and a severity level. Values are implicit, so Information (0) and ConnectorDisabled (0)
 * are the defaults, and inserting a member renumbers those after it.
 */
using System.ComponentModel.DataAnnotations;
using http = System.Net.Http;

namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// The collection of notifications associated with this agent.
    /// </summary>
    public enum AgentNotificationCategory
    {
        ConnectorDisabled,
        DownloadsFailed,
        InstallFailed,
        RebootWarning,
        UpdateFailure,

        UpdateBlockedOnDisconnectedConnectors,
        ForcedUpdateOnOutdatedConnectors,
        ForcedDeleteForOutdatedConnectors,
        ConnectorsUpdateSuccessful,
        ConnectorsUpdateSchedule,
        ConnectorsUpdateInProgress
    }

    public enum AgentNotificationSeverity
    {
        Information,
        Success,
        Warning,
        Error
    }
}

/*
 * Reasons an upgrade failed or did not run; values are implicit, so NeedsManualReboot (0) is the
 * default.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public enum FailedUpgradeReason
    {
        NeedsManualReboot = 0,
        DownloadsFailed,
        InstallFailed,
        InstallingSomething,
        Unknown,
        UninstallFailed,
        NoPrerequisites,
        RebootScheduled,
        InProgress,
        InLhcMode,
        InvalidState
    }
}

/*
 * Grants each privileged command endpoint to four caller claim types through the Add method of
 * ContractClaimsBase. The constructor walks a fixed list of 27 endpoint paths and makes the same
 * four Add calls for each, 108 calls in all, so each endpoint is granted to exactly the same
 * callers.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentSystem.Wcf
{
    /// <summary>
    /// Who may run the privileged commands: the local system account, the administrators and the agent's own services.
    /// </summary>
    public class PrivilegedCmdProviderClaims : ContractClaimsBase
    {
        public PrivilegedCmdProviderClaims()
        {
            // A new privileged endpoint needs its own path in this list, because this class grants
            // nothing to a path that is not listed here.
            foreach (var endpoint in new[]
            {
                "/AgentSystem/PrivilegedCmd/RunInstallCommand",
                "/AgentSystem/PrivilegedCmd/RunUninstallCommand",
                "/AgentSystem/PrivilegedCmd/RestartCommand",
                "/AgentSystem/PrivilegedCmd/UpdateServiceCommand",
                "/AgentSystem/PrivilegedCmd/InPlaceUpgrade",
                "/AgentSystem/PrivilegedCmd/BootstrapperUpgrade",
                "/AgentSystem/PrivilegedCmd/UnscheduleAutoUpdater",
                "/AgentSystem/PrivilegedCmd/DataProtectorDecrypt",
                "/AgentSystem/PrivilegedCmd/DataProtectorEncrypt",
                "/AgentSystem/PrivilegedCmd/KillProcesses",
                "/AgentSystem/PrivilegedCmd/GetLatestInstallLogFiles",
                "/AgentSystem/PrivilegedCmd/LoadRestartState",
                "/AgentSystem/PrivilegedCmd/GetMsiProducts",
                "/AgentSystem/PrivilegedCmd/GetMetricsHealthData",
                "/AgentSystem/PrivilegedCmd/GetProcessesHealthData",
                "/AgentSystem/PrivilegedCmd/GetWindowsUpdates",
                "/AgentSystem/PrivilegedCmd/GetWindowsUpdatesHistory",
                "/AgentSystem/PrivilegedCmd/IsWindowsUpdateRunningOrInstallingSomething",
                "/AgentSystem/PrivilegedCmd/IsSystemRebootRequired",
                "/AgentSystem/PrivilegedCmd/ExecuteRegistryCommand",
                "/AgentSystem/PrivilegedCmd/ExecuteRegistrySubKeyCommand",
                "/AgentSystem/PrivilegedCmd/ExecuteEventViewerCommand",
                "/AgentSystem/PrivilegedCmd/ExecuteFileSystemCommand",
                "/AgentSystem/PrivilegedCmd/ExecuteFileSystemApiCommand",
                "/AgentSystem/PrivilegedCmd/ExecuteBundleOperationCommand",
                "/AgentSystem/PrivilegedCmd/InstallMsi",
                "/AgentSystem/PrivilegedCmd/UninstallMsi",
            })
            {
                // The four claim types are added one by one for each endpoint, so deleting any of
                // these four lines withdraws that caller from every endpoint in the list at once.
                Add(ContractClaimType.LocalSystem, endpoint);
                Add(ContractClaimType.BuiltInAdministrators, endpoint);
                Add(ContractClaimType.AgentWatchDog, endpoint);
                Add(ContractClaimType.AgentLogger, endpoint);
            }
        }
    }
}

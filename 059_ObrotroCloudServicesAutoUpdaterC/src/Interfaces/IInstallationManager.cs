using System.Collections.Generic;

namespace Obrotro.CloudServices.AutoUpdater.Core.Interfaces
{
    /// <summary>
    ///     Installation Manager
    /// </summary>
    public interface IInstallationManager // pqlint-disabled-line ClassMemberUsageRule - Could be used in the future
    {
        int RunInstallCommand(string path);

        int RunUninstallCommand(string bundleId);

        bool KillProcesses(List<string> processesToKill);
    }
}

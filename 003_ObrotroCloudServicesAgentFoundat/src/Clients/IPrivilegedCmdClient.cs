/*
 * Declares the disposable client for the privileged command service, plus a factory that builds
 * one from a log context. The install-related operations sit in a separate base interface, so code
 * can depend on that subset alone. Most members match IPrivilegedCmdProvider operations by name
 * and parameters. GetMsiProducts is the exception: it also takes an optional IRegistry that the
 * service contract lacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using ServiceModel = Obrotro.CloudServices.AgentFoundation.Common.Models.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public interface IPrivilegedCmdClientFactory
    {
        /// <summary>
        /// The returned client is IDisposable, so the caller disposes it once finished.
        /// </summary>
        IPrivilegedCmdClient Create(ILogContext logContext);
    }

    public interface IPrivilegedCmdClient : IPrivilegedInstallOperationsCmdClient, IDisposable
    {
        /// <summary>
        /// Exposes the WCF communication state, so callers can see whether the connection is
        /// opened, closed or faulted before sending a command.
        /// </summary>
        CommunicationState CommunicationState { get; }
        int InPlaceUpgrade(string fileName);
        int BootstrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare);
        bool UnscheduleAutoUpdater();

        string DataProtectorDecrypt(string encryptedSigningKey);
        string DataProtectorEncrypt(string signingKey);

        IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime);

        RestartState LoadRestartState(string fileName);

        HealthDataOperationResult<IList<MetricData>> GetMetricsHealthData(TimeSpan timeInterval,
            IEnumerable<AgentProcess> agentProcessList);

        HealthDataOperationResult<IList<ProcessData>> GetProcessesHealthData();

        IList<WindowsUpdate> GetWindowsUpdates(string criteria);

        IList<WindowsUpdateHistoryEntry> GetWindowsUpdatesHistory();

        RegistryResult ExecuteRegistryCommand(RegistryCommand command);
        RegistrySubKeyResult ExecuteRegistrySubKeyCommand(RegistryCommand command);
        FileSystemResult ExecuteFileSystemCommand(FileSystemCommand command);
        Task<FileSystemApiResult> ExecuteFileSystemApiCommand(FileSystemCommand command);

        EventViewerResult ExecuteEventViewerCommand(EventViewerCommand command);

        BundleOperationResult ExecuteBundleOperationCommand(BundleOperationCommand command);

        int InstallMsi(string path, string productName);

        int UninstallMsi(Guid productCode, string productName);
    }

    public interface IPrivilegedInstallOperationsCmdClient
    {
        int RunInstallCommand(string path);

        int RunUninstallCommand(string bundleId);

        int RestartCommand(string message, int secondsBeforeRestart);

        bool UpdateServiceCommand(ServiceModel serviceModel, ServiceStatusType currentServiceStatus,
            ServiceStartupType currentServiceStartupType, TimeSpan timeout);

        bool KillProcesses(List<string> processesToKill);

        /// <summary>
        /// With no arguments this asks for InstallerType.All with no registry supplied. Only this
        /// client interface has the registry parameter; the provider contract does not.
        /// </summary>
        IList<MsiProduct> GetMsiProducts(InstallerType installer = InstallerType.All, IRegistry registry = null);

        InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething();

        bool IsSystemRebootRequired();
    }
}

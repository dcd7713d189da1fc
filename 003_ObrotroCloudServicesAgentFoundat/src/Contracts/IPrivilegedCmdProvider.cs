/*
 * Defines the WCF service contract behind IPrivilegedCmdClient. It covers installs, uninstalls,
 * restarts, service and process control, and upgrades. It also covers data protection, health
 * metrics and Windows Update queries, plus registry, file system, event log and bundle commands.
 * Every member is an OperationContract, so each parameter and return type must be serializable by
 * WCF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    /// <summary>
    /// Client to _PrivilegedCmdProviderContractHost - AgentSystem.
    /// </summary>
    [ServiceContract]
    public interface IPrivilegedCmdProvider
    {
        [OperationContract]
        int RunInstallCommand(string path);

        [OperationContract]
        int RunUninstallCommand(string bundleId);

        [OperationContract]
        int RestartCommand(string message, int secondsBeforeRestart);
        
        [OperationContract]
        bool UpdateServiceCommand(ServiceModel serviceModel, ServiceStatusType currentServiceStatus, ServiceStartupType currentServiceStartupType, TimeSpan timeout);
        
        [OperationContract]
        int InPlaceUpgrade(string fileName);

        [OperationContract]
        int BootstrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare);

        [OperationContract]
        bool UnscheduleAutoUpdater();

        [OperationContract]
        string DataProtectorDecrypt(string encryptedSigningKey);

        [OperationContract]
        string DataProtectorEncrypt(string signingKey);

        [OperationContract]
        bool KillProcesses(List<string> processesToKill);

        /// <summary>
        /// The FileInfo objects arrive as deserialized copies, not live handles to the files.
        /// </summary>
        [OperationContract]
        IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime);

        [OperationContract]
        RestartState LoadRestartState(string fileName);

        /// <summary>
        /// The InstallerType.All default applies only to C# callers. The client interface's extra
        /// IRegistry parameter has no counterpart here.
        /// </summary>
        [OperationContract]
        IList<MsiProduct> GetMsiProducts(InstallerType installer = InstallerType.All);

        [OperationContract]
        HealthDataOperationResult<IList<MetricData>> GetMetricsHealthData(TimeSpan timeInterval, IEnumerable<AgentProcess> agentProcessList);

        [OperationContract]
        HealthDataOperationResult<IList<ProcessData>> GetProcessesHealthData();

        [OperationContract]
        IList<WindowsUpdate> GetWindowsUpdates(string criteria);

        [OperationContract]
        IList<WindowsUpdateHistoryEntry> GetWindowsUpdatesHistory();

        [OperationContract]
        InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething();

        [OperationContract]
        bool IsSystemRebootRequired();

        [OperationContract]
        RegistryResult ExecuteRegistryCommand(RegistryCommand command);

        [OperationContract]
        RegistrySubKeyResult ExecuteRegistrySubKeyCommand(RegistryCommand command);

        [OperationContract]
        EventViewerResult ExecuteEventViewerCommand(EventViewerCommand command);

        [OperationContract]
        FileSystemResult ExecuteFileSystemCommand(FileSystemCommand command);

        /// <summary>
        /// WCF treats a Task return as the task-based asynchronous form of the operation, so the
        /// reply is sent when the task completes.
        /// </summary>
        [OperationContract]
        Task<FileSystemApiResult> ExecuteFileSystemApiCommand(FileSystemCommand command);

        [OperationContract]
        BundleOperationResult ExecuteBundleOperationCommand(BundleOperationCommand command);

        [OperationContract]
        int InstallMsi(string path, string productName);

        [OperationContract]
        int UninstallMsi(Guid productCode, string productName);
    }
}

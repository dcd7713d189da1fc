/*
 * Gives callers one client object for the agent's privileged operations over the PrivilegedCmd
 * named pipe. These cover installs, MSI products, restarts, service updates, upgrades, data
 * protection, killing processes, health data, Windows Update queries, and registry, file system
 * and event viewer commands. Every method hands its arguments unchanged to the matching operation
 * on the base class's Channel, runs that call through InternalCall, and returns its result. The
 * three constructors chain down to the base, passing null for a log context or channel factory the
 * caller did not give. The class implements two client interfaces, so one instance can be handed
 * out as either.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel.Channels;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public sealed class PrivilegedCmdClient : ChannelCommunicationBase<IPrivilegedCmdProvider>, IPrivilegedCmdClient, IPrivilegedInstallOperationsCmdClient
    {
        /// <summary>
        /// Each message carries this address in its To header. On a service guarded by
        /// CustomAuthorizationManager, the endpoint checked for a call is therefore
        /// "/AgentSystem/PrivilegedCmd/" followed by the operation's action name, for example
        /// "/AgentSystem/PrivilegedCmd/RunInstallCommand".
        /// </summary>
        private const string EndpointPath = "net.pipe://localhost/AgentSystem/PrivilegedCmd";
        public PrivilegedCmdClient()
            : this(null)
        {
        }

        public PrivilegedCmdClient(ILogContext logContext)
            : this(logContext, null)
        {
        }

        /// <summary>
        /// Passing channelFactory lets a caller supply its own factory. The shorter constructors
        /// pass null and leave the choice to the base class.
        /// </summary>
        public PrivilegedCmdClient(ILogContext logContext, IChannelFactory<IPrivilegedCmdProvider> channelFactory)
            : base(EndpointPath, logContext, channelFactory)
        {
        }

        public int RunInstallCommand(string path)
        {
            return InternalCall(() => Channel.RunInstallCommand(path));
        }

        public int RunUninstallCommand(string bundleId)
        {
            return InternalCall(() => Channel.RunUninstallCommand(bundleId));
        }

        public BundleOperationResult ExecuteBundleOperationCommand(BundleOperationCommand command)
        {
            return InternalCall(() => Channel.ExecuteBundleOperationCommand(command));
        }

        public int RestartCommand(string message, int secondsBeforeRestart)
        {
            // secondsBeforeRestart is sent as given; this side does no range check on it.
            return InternalCall(() => Channel.RestartCommand(message, secondsBeforeRestart));
        }

        public bool UpdateServiceCommand(ServiceModel serviceModel, ServiceStatusType currentServiceStatus, ServiceStartupType currentServiceStartupType, TimeSpan timeout)
        {
            // timeout travels to the service as an ordinary argument; nothing in this class
            // applies it to the call itself.
            return InternalCall(() => Channel.UpdateServiceCommand(serviceModel, currentServiceStatus, currentServiceStartupType, timeout));
        }

        public int InPlaceUpgrade(string fileName)
        {
            return InternalCall(() => Channel.InPlaceUpgrade(fileName));
        }

        public int BootstrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare)
        {
            return InternalCall(() => Channel.BootstrapperUpgrade(bootstrapperInstallerFullPath, backupBootstrapperInstallerFullPath, logQueueConnectionString, logQueueName, disableVersionCompare));
        }

        public bool UnscheduleAutoUpdater()
        {
            return InternalCall(() => Channel.UnscheduleAutoUpdater());
        }

        public string DataProtectorDecrypt(string encryptedSigningKey)
        {
            return InternalCall(() => Channel.DataProtectorDecrypt(encryptedSigningKey));
        }

        public string DataProtectorEncrypt(string signingKey)
        {
            return InternalCall(() => Channel.DataProtectorEncrypt(signingKey));
        }

        public bool KillProcesses(List<string> processesToKill)
        {
            // The list is sent as it is, so an empty list reaches the service unchanged.
            return InternalCall(() => Channel.KillProcesses(processesToKill));
        }

        public IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime)
        {
            return InternalCall(() => Channel.GetLatestInstallLogFiles(dateTime));
        }

        public RestartState LoadRestartState(string fileName)
        {
            return InternalCall(() => Channel.LoadRestartState(fileName));
        }

        public IList<MsiProduct> GetMsiProducts(InstallerType installer = InstallerType.All, IRegistry registry = null)
        {
            // With no argument, installer defaults to InstallerType.All.
            return InternalCall(() => Channel.GetMsiProducts(installer));
        }

        public int InstallMsi(string path, string productName)
        {
            return InternalCall(() => Channel.InstallMsi(path, productName));
        }

        public int UninstallMsi(Guid productCode, string productName)
        {
            return InternalCall(() => Channel.UninstallMsi(productCode, productName));
        }

        public HealthDataOperationResult<IList<MetricData>> GetMetricsHealthData(TimeSpan timeInterval, IEnumerable<AgentProcess> agentProcessList)
        {
            return InternalCall(() => Channel.GetMetricsHealthData(timeInterval, agentProcessList));
        }

        public HealthDataOperationResult<IList<ProcessData>> GetProcessesHealthData()
        {
            return InternalCall(() => Channel.GetProcessesHealthData());
        }

        public IList<WindowsUpdate> GetWindowsUpdates(string criteria)
        {
            return InternalCall(() => Channel.GetWindowsUpdates(criteria));
        }

        public IList<WindowsUpdateHistoryEntry> GetWindowsUpdatesHistory()
        {
            return InternalCall(() => Channel.GetWindowsUpdatesHistory());
        }

        public InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething()
        {
            return InternalCall(() => Channel.IsWindowsUpdateRunningOrInstallingSomething());
        }

        public bool IsSystemRebootRequired()
        {
            return InternalCall(() => Channel.IsSystemRebootRequired());
        }

        public RegistryResult ExecuteRegistryCommand(RegistryCommand command)
        {
            return InternalCall(() => Channel.ExecuteRegistryCommand(command));
        }

        public RegistrySubKeyResult ExecuteRegistrySubKeyCommand(RegistryCommand command)
        {
            return InternalCall(() => Channel.ExecuteRegistrySubKeyCommand(command));
        }

        public FileSystemResult ExecuteFileSystemCommand(FileSystemCommand command)
        {
            return InternalCall(() => Channel.ExecuteFileSystemCommand(command));
        }

        public Task<FileSystemApiResult> ExecuteFileSystemApiCommand(FileSystemCommand command)
        {
            // The Task comes straight back from the channel and is returned without being awaited
            // here.
            return InternalCall(() => Channel.ExecuteFileSystemApiCommand(command));
        }

        public EventViewerResult ExecuteEventViewerCommand(EventViewerCommand command)
        {
            return InternalCall(() => Channel.ExecuteEventViewerCommand(command));
        }
    }
}

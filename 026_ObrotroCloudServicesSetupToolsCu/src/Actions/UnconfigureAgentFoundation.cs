/*
 * Uninstall step that unregisters the connector through the local watchdog service, then removes
 * its registry keys and the InstallExes folder. Execute first asks CwsConfiguration whether this
 * is allowed; a false answer or an exception from that check ends the action with an info log and
 * nothing removed. Otherwise UnregisterConnector runs before any deletion. The deletions follow in
 * order: the AgentFoundation and CloudServices keys under HKLM, the Install and AgentFoundation
 * keys under the current user, then the folder. Each deletion logs and swallows its own failure,
 * so one failing does not stop the rest.
 */
using Obrotro.CloudServices.SetupTools.Common;
using Obrotro.CloudServices.SetupTools.CustomActions.Core;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.FileSystemAbstractions;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using System.IO;
using System.Threading.Tasks;
using RegistryHelper = Obrotro.CloudServices.SetupTools.CustomActions.Utilities.RegistryHelper;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Actions
{
    public sealed class UnconfigureAgentFoundation : ActionBase
    {
        private readonly IDictionary<string, string> _properties;
        private readonly IClientFactory _clientFactory;
        private readonly ISettingsFactory _settingsFactory;
        /// <summary>
        /// Not readonly because Execute assigns defaults to these two fields; the Delete helpers
        /// use them directly and so must run only after that assignment.
        /// </summary>
        private IFileSystem _fileSystem;
        private IRegistryHelper _registryHelper;

        public UnconfigureAgentFoundation()
        {
        }

        public UnconfigureAgentFoundation(IDictionary<string, string> properties, IClientFactory clientFactory, IContext context, IRegistryHelper registryHelper, IManagerFactory managerFactory, ISettingsFactory settingsFactory, IFileSystem fileSystem)
        {
            _properties = properties;
            _clientFactory = clientFactory;
            Context = context;
            _registryHelper = registryHelper;
            ManagerFactory = managerFactory;
            _settingsFactory = settingsFactory;
            _fileSystem = fileSystem;
        }

        public override void Execute()
        {
            IDictionary<string, string> properties = _properties ?? LoadSharedProperties();
            // Sets the defaults before the try block so every helper below can rely on them.
            _registryHelper = _registryHelper ?? new RegistryHelper();
            _fileSystem = _fileSystem ?? new FileSystem();
            try
            {
                
                // If evergreen rules does not allow the rollback(cwcconfigservice unavailable) , cwcconnector should not be deregistered
                try
                {
                    var uninstall = CwsConfiguration.GetReconfigureInformation(Context.Log, properties);
                    if (!uninstall)
                    {
                        Context.Log.Write(LogEntryType.Info, "Evergreen : Ignoring deregistering of the GALNOZOConnector");
                        return;
                    }
                }
                catch (Exception e)
                {
                    // A failing check is treated like a refusal: it is logged at Info level and
                    // the action ends without the failure response.
                    Context.Log.Write(LogEntryType.Info, "Error Loading the Memory cache : " + e.Message);
                    return;
                }

                // Runs before the keys are removed; only errors raised here, outside its own inner
                // try, can reach the catch below.
                UnregisterConnector();

                // Delete AgentFoundation subkey in HKLM
                DeleteAgentFoundationSubKey();

                // Delete CloudServices subkey in HKLM
                DeleteCloudServicesSubKey();

                // Delete Install subkey in current user
                DeleteInstallSubKeyForCurrentUser();

                // Delete AgentFoundation subkey in current user
                DeleteAgentFoundationSubKeyForCurrentUser();

                // Delete InstallExes
                DeleteInstallExes();
            }
            catch (Exception e)
            {
                var errorMessage = "Unconfigure AgentFoundation Failed: " + e.Message;
                LogErrorAndPrepareConfigurationFailedResponse(errorMessage, properties);
            }
        }

        /// <summary>
        /// Each pass re-creates the settings. If EdgeServerId or the encrypted private key is
        /// empty, it returns, treating the connector as already unregistered. Otherwise it starts
        /// the watchdog service and, if that succeeds, asks the unregister client. A true result
        /// ends the loop; a false result or an exception waits one second before the next pass. A
        /// failed Start moves on without the pause. After MaximumBootstrapRetries passes it returns
        /// without throwing, so the deletions still run.
        /// </summary>
        private void UnregisterConnector()
        {
            // The default factory is stored back on the inherited property.
            ManagerFactory = ManagerFactory ?? new ManagerFactory();
            IServiceManager serviceManager = ManagerFactory.CreateServiceManager(Context.Log);

            for (int i = 0; i < MaximumBootstrapRetries; i++)
            {
                ISettings settings = (_settingsFactory ?? new SettingsFactory()).CreateSettings();

                if (string.IsNullOrEmpty(settings.EdgeServerId) || string.IsNullOrEmpty(settings.EncryptedAuthenticationPrivateKey))
                {
                    Context.Log.Write(LogEntryType.Debug, "Connector already unregistered.");
                    return;
                }

                // The unregister client is only used once the watchdog service reports it started.
                if (serviceManager.Start("ObrotroWorkspaceCloudAgentWatchDog"))
                {
                    try
                    {
                        Context.Log.Write(LogEntryType.Debug, "Unregistering connector.");
                        using (IUnregisterClient unregisterClient = (_clientFactory ?? new ClientFactory()).CreateUnregisterClient())
                        {
                            if (unregisterClient.UnregisterConnector())
                            {
                                Context.Log.Write(LogEntryType.Debug, "Unregistered connector.");
                                break;
                            }
                            Context.Log.Write(LogEntryType.Debug, "Failed to unregister connector.");
                        }
                    }
                    catch (Exception ex)
                    {
                        Context.Log.Write(LogEntryType.Warning, "Unable to contact AgentWatchDog : {0}", ex.Message);
                    }
                    // Pause only after an attempt that reached the unregister client.
                    Task.Delay(TimeSpan.FromSeconds(1)).Wait();
                }
            }
        }

        private void DeleteAgentFoundationSubKey()
        {
            try
            {
                _registryHelper.DeleteLocalMachineKey("Software\\Obrotro\\CloudServices\\AgentFoundation");
            }
            catch (Exception e)
            {
                Context.Log.Write(LogEntryType.Info, "Delete Registry Key for AgentFoundation Failed: " + e.Message);
                // Swallow exception
            }
        }

        private void DeleteCloudServicesSubKey()
        {
            try
            {
                // Runs after its AgentFoundation subkey has already been removed.
                _registryHelper.DeleteLocalMachineKey("Software\\Obrotro\\CloudServices");
            }
            catch (Exception e)
            {
                Context.Log.Write(LogEntryType.Info, "Delete Registry Key for CloudServices Failed: " + e.Message);
                // Swallow exception
            }
        }

        private void DeleteInstallSubKeyForCurrentUser()
        {
            try
            {
                _registryHelper.DeleteCurrentUserKey("Software\\Obrotro\\CloudServices\\Install");
            }
            catch (Exception e)
            {
                Context.Log.Write(LogEntryType.Info, "Delete Current User Registry key for Install Failed: " + e.Message);
                // Swallow exception
            }
        }

        private void DeleteAgentFoundationSubKeyForCurrentUser()
        {
            try
            {
                _registryHelper.DeleteCurrentUserKey("Software\\Obrotro\\CloudServices\\AgentFoundation");
            }
            catch (Exception e)
            {
                Context.Log.Write(LogEntryType.Info, "Delete Registry Key for AgentFoundation Failed: " + e.Message);
                // Swallow exception
            }
        }

        private void DeleteInstallExes()
        {
            try
            {
                // Resolves to the InstallExes folder under the machine-wide application data
                // folder (for example C:\ProgramData on a default Windows install); the recursive
                // delete removes its contents as well.
                var installExesDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotro\\WorkspaceCloud\\InstallExes");
                _fileSystem.Directory.Delete(installExesDirectory, true);
            }
            catch (Exception e)
            {
                // Any failure here is only logged.
                Context.Log.Write(LogEntryType.Info, "Delete InstallExes directory in AgentFoundation Failed: " + e.Message);
                // Swallow exception
            }
        }
    }
}

/*
 * Holds the settings, privileged-install client, restart manager, agent-service manager,
 * bundle-code retriever, logging and Windows Installer settings together as one mutable object.
 * Its eight properties are plain auto-properties with no validation, so each stays null until a
 * caller assigns it.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Install;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Obrotro.CloudServices.WindowsInstaller.Services;
using Obrotro.CloudServices.WindowsInstaller.Settings;

using ILoggingManager = Obrotro.CloudServices.WindowsInstaller.Logs.ILoggingManager;
namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
	public sealed class BootstrapperInstallationManagerInterfaces
	{
		public ISettings Settings { get; set; }
		
		public IPrivilegedInstallOperationsCmdClient PrivilegedInstallOperationsCmdClient { get; set; }
		
		public IRestartManager RestartManager { get; set; }
		
		public IAgentServicesManager AgentServicesManager { get; set; }
		
		public IBundleCodeRetriever BundleCodeRetriever { get; set; }
		
		/// <summary>
		/// ILoggingManager resolves through the using alias to the WindowsInstaller.Logs interface,
		/// not to any type from the Common.Logging namespace.
		/// </summary>
		public ILoggingManager LoggingManager { get; set; }
		
		public ILogContext LogContext { get; set; }
		
		public IWindowsInstallerSettings WindowsInstallerSettings { get; set; }
	}
}

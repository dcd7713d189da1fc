/*
 * Forwards install, uninstall and process-kill requests to an
 * IPrivilegedInstallOperationsCmdClient and turns any exception it throws into a failure result
 * instead of letting it escape. Install and uninstall log the request, then return the client's
 * integer code, or 1603 when the call throws. KillProcesses returns the client's answer, or false
 * when the call throws. Each failure is logged with only the exception message.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;


namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
	public sealed class InstallationManager : IInstallationManager
	{
		private readonly ILogContext _logger;

		private readonly IPrivilegedInstallOperationsCmdClient _privilegedInstallOperationsCmdClient;


		public InstallationManager(ILogContext logger,
			IPrivilegedInstallOperationsCmdClient privilegedInstallOperationsCmdClient)
		{
			_logger = logger;
			_privilegedInstallOperationsCmdClient = privilegedInstallOperationsCmdClient;
		}

		public int RunInstallCommand(string path)
		{
			_logger.Log.Information("InstallManager.RunInstallCommand('" + path + "')");

			int code = 0;

			try
			{
				code = _privilegedInstallOperationsCmdClient.RunInstallCommand(path);
			}
			catch (Exception ex)
			{
				_logger.Log.Error("InstallManager.RunInstallCommand Error: " + ex.Message);

				// code is assigned only when the client call returns, so it is still 0 whenever
				// this catch runs, and the result here is 1603.
				code = (code != 0 ? code : 1603);
			}

			return code;
		}


		public int RunUninstallCommand(string bundleId)
		{
			_logger.Log.Information("InstallManager.RunUninstallCommand('" + bundleId + "')");

			int code = 0;

			try
			{
				code = _privilegedInstallOperationsCmdClient.RunUninstallCommand(bundleId);
			}
			catch (Exception ex)
			{
				_logger.Log.Error("InstallManager.RunUninstallCommand Error: " + ex.Message);

				// As in RunInstallCommand, code is still 0 here, so a throw from the client
				// returns 1603.
				code = (code != 0 ? code : 1603);
			}

			return code;
		}


		/// <summary>
		/// An empty or partly failed kill is whatever the client reports; only a throw is changed,
		/// and it becomes false after logging.
		/// </summary>
		public bool KillProcesses(List<string> processesToKill)
		{
			bool result;

			try
			{
				result = _privilegedInstallOperationsCmdClient.KillProcesses(processesToKill);
			}
			catch (Exception ex)
			{
				_logger.Log.Error("PrivilegedCmdHandler KillProcesses failed: " + ex.Message);

				result = false;
			}

			return result;
		}
	}
}

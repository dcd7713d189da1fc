/*
 * Performs install, uninstall, restart, service and process operations by starting external
 * programs and by querying Windows services, WMI and the registry. Install and uninstall first
 * validate their input, then force-close mmc.exe and hand off to RunCommand, which starts a
 * process with a hidden window style, waits for it without a time limit and returns its exit code.
 * An installer runs only if its path is absolute and AuthenticationManager accepts the certificate
 * read from the file. Service changes use the injected controller wrapper for start and stop and
 * WMI's Win32_Service.ChangeStartMode for the startup type. Most failures are logged and become
 * error codes or false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Install;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using WUApiLib;

namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
	public sealed class PrivilegedCmdHandler : IPrivilegedInstallOperationsCmdClient
	{
		/// <summary>
		/// RunInstallCommand logs a literal copy of this text, so the log and the real arguments
		/// only agree while both are edited together.
		/// </summary>
		private const string QuietReconfigureFalseArguments = "/q /Reconfigure:false /DisableComponentsUninstall:true /NewUpgrade:true";

		private readonly ILogContext _logContext;
		private readonly IProcessWrapperFactory _processWrapperFactory;
		private readonly IRegistry _registry;
		private readonly IServiceControllerFactory _serviceControllerFactory;
		private readonly ISettings _settings;
		/// <summary>
		/// Matches a braced GUID such as {12345678-ABCD-1234-ABCD-1234567890AB} in either letter
		/// case, with a 2-second match timeout. GetMsiProducts uses it to keep only the uninstall
		/// subkeys named by a product code.
		/// </summary>
		private static readonly Regex SubKeyRegex = new Regex(@"^\{[A-F0-9]{8}-(?:[A-F0-9]{4}-){3}[A-F0-9]{12}\}$", RegexOptions.IgnoreCase | RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));

		/// <summary>
		/// Only logContext is required. The process and service factories default to real
		/// implementations. settings and registry stay null when omitted and are passed on as null
		/// to AuthenticationManager and RegistryHelper.
		/// </summary>
		public PrivilegedCmdHandler(
			ILogContext logContext,
			ISettings settings,
			IProcessWrapperFactory processWrapperFactory = null,
			IRegistry registry = null,
			IServiceControllerFactory serviceControllerFactory = null)
		{
			_logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
			_settings = settings;
			_processWrapperFactory = processWrapperFactory ?? new ProcessWrapperFactory();
			_registry = registry;
			_serviceControllerFactory = serviceControllerFactory ?? new ServiceControllerFactory();
		}

		/// <summary>
		/// A relative path throws inside the try and ends as 1603. A failed signature check returns
		/// 1603 before anything is run or killed. Otherwise the installer's own exit code is
		/// returned.
		/// </summary>
		public int RunInstallCommand(string path)
		{
			_logContext.Log.Information("PrivilegedCmdProvider.RunInstallCommand('" + path + "')");

			int code = 0;

			try
			{
				string installCommand = GetInstallCommand(path);

				if (!IsFileSignatureValid(installCommand))
				{
					return 1603;
				}

				// Runs only after both checks pass, so a rejected installer never causes mmc.exe
				// to be killed.
				DoBeforeAnyInstallOrUninstallOperation();

				_logContext.Log.Information(
					"Use command " +
					installCommand +
					":/q /Reconfigure:false /DisableComponentsUninstall:true /NewUpgrade:true");

				code = RunCommand(installCommand, QuietReconfigureFalseArguments);

				_logContext.Log.Information(string.Format("Install returns code {0}", code));
			}
			catch (Exception ex)
			{
				_logContext.Log.Error("PrivilegedCmdProvider.RunInstallCommand Error: " + ex.Message);

				// code can already be non-zero here only when the installer ran and a later log
				// call threw; that exit code is kept, and otherwise the result is 1603.
				code = (code != 0 ? code : 1603);
			}

			return code;
		}

		public int RunUninstallCommand(string bundleId)
		{
			_logContext.Log.Information("PrivilegeCmdProvider.RunUninstallCommand('" + bundleId + "')");

			int code = 0;

			try
			{
				string installCommand;
				string argument;

				// The MsiExec branch is taken only when the id neither starts with '{' nor ends
				// with '}', so an id with just one brace goes to the registry branch. An empty id
				// throws on indexing and ends as 1603, and so does a null id.
				if (bundleId[0] != '{' && bundleId[bundleId.Length - 1] != '}')
				{
					// A bare GUID such as 12345678-ABCD-1234-ABCD-1234567890AB becomes "/x
					// {12345678-...} /qn" for MsiExec. Any other unbraced text returns -1 without
					// running anything.
					if (!Guid.TryParse(bundleId, out _))
					{
						return -1;
					}

					installCommand = "MsiExec.exe";
					argument = "/x {" + bundleId + "} /qn";
				}
				else
				{
					string uninstallString = RegistryHelper.GetUninstallString(bundleId, null, _registry);

					if (string.IsNullOrEmpty(uninstallString))
					{
						_logContext.Log.Information("Did not find uninstall string from registry: {0}", bundleId);
						return -1;
					}

					// The executable is the text between the first pair of double quotes:
					// "C:\x\setup.exe" /uninstall yields C:\x\setup.exe. An unquoted value has no
					// element 1, so it throws and ends as 1603.
					installCommand = uninstallString.Split('\"')[1];

					argument = "/uninstall /q /Reconfigure:false /DisableComponentsUninstall:true /NewUpgrade:true";
				}

				// A quoted empty path such as "" /uninstall is blank here and returns -1 before
				// mmc.exe is touched.
				if (string.IsNullOrWhiteSpace(installCommand) || string.IsNullOrWhiteSpace(argument))
				{
					return -1;
				}

				DoBeforeAnyInstallOrUninstallOperation();

				code = RunCommand(installCommand, argument);

				_logContext.Log.Information(string.Format("Uninstall returns code {0}", code));
			}
			catch (Exception ex)
			{
				_logContext.Log.Error("PrivilegeCmdProvider.RunUninstallCommand Error: " + ex.Message);

				code = (code != 0 ? code : 1603);
			}

			return code;
		}

		/// <summary>
		/// Double quotes in the message become single quotes so the message cannot close the /c
		/// argument early; a null message is sent as empty. For example, the message say "hi" with
		/// 60 seconds gives /r /f /c "say 'hi'" /t 60 /d P:4:2. The result is shutdown.exe's exit
		/// code.
		/// </summary>
		public int RestartCommand(string message, int secondsBeforeRestart)
		{
			_logContext.Log.Information("In PrivilegedCmdHandle RestartCommand called ");
			try
			{
				string safeMessage = (message ?? string.Empty).Replace("\"", "'");
				return RunCommand($@"shutdown.exe", $@"/r /f /c ""{safeMessage}"" /t {secondsBeforeRestart} /d P:4:2");
			}
			catch (Exception ex)
			{
				_logContext.Log.Error("PrivilegeCmdProvider.RestartCommand Error: " + ex.Message);
				// A failure to start or wait returns the exception's HResult, or -1 when that is
				// zero.
				return ex.HResult != 0 ? ex.HResult : -1;
			}
		}

		/// <summary>
		/// TrustedInstaller is checked first, then msiserver. A service counts as busy only when it
		/// is running and reports that it cannot be stopped, and the first busy one decides the
		/// result. Any failure to query, such as a service that does not exist, yields Error. These
		/// checks use ServiceController directly, not the injected factory.
		/// </summary>
		public InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething()
		{
			try
			{
				using (var controller = new ServiceController("TrustedInstaller"))
				{
					if (controller.Status == ServiceControllerStatus.Running && controller.CanStop == false)
					{
						return InstallingSomethingResult.WindowsUpdates;
					}
				}

				using (var controller = new ServiceController("msiserver"))
				{
					if (controller.Status == ServiceControllerStatus.Running && controller.CanStop == false)
					{
						return InstallingSomethingResult.WindowsInstaller;
					}
				}

				return InstallingSomethingResult.None;
			}
			catch (Exception ex)
			{
				_logContext.Log.Error(
					GetType().Name + ".IsWindowsUpdateRunningOrInstallingSomething failed: " + ex.Message);
				return InstallingSomethingResult.Error;
			}
		}

		/// <summary>
		/// A restart found pending in the registry answers true without creating the COM object.
		/// Otherwise the Windows Update Agent's SystemInformation object is asked. Any exception
		/// reads as no reboot required.
		/// </summary>
		public bool IsSystemRebootRequired()
		{
			SystemInformation systemInformation = null;
			try
			{
				string rebootReason;
				if (RegistryHelper.IsRestartPending(null, out rebootReason))
				{
					return true;
				}

				systemInformation = new SystemInformation();
				return systemInformation.RebootRequired;
			}
			catch (Exception ex)
			{
				_logContext.Log.Error("PrivilegedCmdProvider.IsSystemRebootRequired failed: " + ex.Message);
				return false;
			}
			finally
			{
				// Releases the COM object on every path once it was created, including after an
				// exception.
				if (systemInformation != null && Marshal.IsComObject(systemInformation))
				{
					Marshal.ReleaseComObject(systemInformation);
				}
			}
		}

		/// <summary>
		/// Finds the service by case-insensitive name. A Disabled target stops the service first
		/// and then sets the startup type, and the result is true only if both steps succeed. A
		/// different startup type other than None is set first and then the requested status is
		/// applied. For example, target Automatic/Running with current Manual calls
		/// ChangeStartMode("Automatic") and then Start. Otherwise only the status changes.
		/// </summary>
		public bool UpdateServiceCommand(ServiceModel serviceModel, ServiceStatusType currentServiceStatus, ServiceStartupType currentServiceStartupType, TimeSpan timeout)
		{
			IServiceControllerWrapper service = _serviceControllerFactory.GetServices()
				.FirstOrDefault(x => string.Equals(x.ServiceName, serviceModel.ServiceName, StringComparison.InvariantCultureIgnoreCase));

			if (service != null)
			{
				if (serviceModel.Startuptype == ServiceStartupType.Disabled)
				{
					var statusChange = this.ChangeServiceStatus(service, service.ServiceName, ServiceStatusType.Stopped, timeout);
					var changeStartUpTypeComplete = this.ChangeServiceStartupType(service, serviceModel.Startuptype);
					_logContext.Log.Information(changeStartUpTypeComplete ? "Service startup type changed successfully" : "Service startup type did not change");
					return statusChange && changeStartUpTypeComplete;
				}
				else if (currentServiceStartupType != serviceModel.Startuptype && serviceModel.Startuptype != ServiceStartupType.None)
				{
					var changeStartUpTypeComplete = this.ChangeServiceStartupType(service, serviceModel.Startuptype);
					var statusChange = this.ChangeServiceStatus(service, service.ServiceName, serviceModel.ServiceStatus, timeout);
					_logContext.Log.Information(changeStartUpTypeComplete ? "Service startup type changed successfully" : "Service startup type did not change");
					return statusChange && changeStartUpTypeComplete;
				}
				else
				{
					return this.ChangeServiceStatus(service, service.ServiceName, serviceModel.ServiceStatus, timeout);
				}
			}
			else
			{
				_logContext.Log.Error("No service is installed with the name or service is disabled : " + serviceModel.ServiceName);
				return false;
			}
		}

		/// <summary>
		/// The two enums are compared by their integer values, so their numbering must stay
		/// aligned. An equal status returns true with no action, and a requested value other than
		/// Stopped, Running or Restarting also returns true without acting.
		/// </summary>
		internal bool ChangeServiceStatus(IServiceControllerWrapper service, string serviceName, ServiceStatusType serviceStatus, TimeSpan timeout)
		{
			try
			{
				if ((int)service.Status == (int)serviceStatus)
				{
					return true;
				}

				// Any exception from Stop, Start or a wait is logged and gives false, which can
				// leave a service half-changed.
				if (serviceStatus == ServiceStatusType.Stopped)
				{
					_logContext.Log.Information("Stopping service " + serviceName);
					service.Stop();
					service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
					_logContext.Log.Information("Stopping service complete");
				}
				else if (serviceStatus == ServiceStatusType.Running)
				{
					_logContext.Log.Information("Starting service " + serviceName);
					service.Start();
					service.WaitForStatus(ServiceControllerStatus.Running, timeout);
					_logContext.Log.Information("Starting service complete");
				}
				else if (serviceStatus == ServiceStatusType.Restarting)
				{
					if (service.Status == ServiceControllerStatus.Stopped)
					{
						_logContext.Log.Information("Restarting service " + serviceName);
						service.Start();
						service.WaitForStatus(ServiceControllerStatus.Running, timeout);
						_logContext.Log.Information("Restarting service complete");
					}
					else
					{
						_logContext.Log.Information("Restarting service " + serviceName);
						service.Stop();
						service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
						// During a restart, the stop waits for the caller's timeout, but the
						// following start waits a fixed 20 seconds whatever was passed in.
						timeout = TimeSpan.FromSeconds(20);
						service.Start();
						service.WaitForStatus(ServiceControllerStatus.Running, timeout);
						_logContext.Log.Information("Restarting service complete");
					}
				}

				return true;
			}
			catch (Exception ex)
			{
				_logContext.Log.Error("Failed to change the service status : " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Calls WMI Win32_Service.ChangeStartMode on the local machine with the enum's name as the
		/// mode, such as Manual or Disabled. This only works while the enum names match the strings
		/// that method accepts. A non-zero ReturnValue or any exception gives false.
		/// </summary>
		internal bool ChangeServiceStartupType(IServiceControllerWrapper service, ServiceStartupType startUpType)
		{
			var managementPath = new System.Management.ManagementPath
			{
				Server = Environment.MachineName,
				NamespacePath = @"root\CIMV2",
				RelativePath = "Win32_Service.Name='" + service.ServiceName + "'"
			};

			try
			{
				this._logContext.Log.Information(string.Format("Changing Service {0} Startup type to {1}", service.ServiceName, startUpType));
				using (var managementObject = new System.Management.ManagementObject(managementPath))
				{
					System.Management.ManagementBaseObject inputParameters = managementObject.GetMethodParameters("ChangeStartMode");
					// ChangeStartMode has no delayed mode: it sets Automatic and the delay is the
					// service's DelayedAutostart registry value.
					inputParameters["startmode"] = startUpType == ServiceStartupType.AutomaticDelayedStart ? "Automatic" : startUpType.ToString();
					var outParameters = managementObject.InvokeMethod("ChangeStartMode", inputParameters, null);
					// A null result converts to 0, which counts as success.
					var returnValue = Convert.ToUInt32(outParameters?["ReturnValue"]);
					if (returnValue != 0)
					{
						this._logContext.Log.Error("Failed to change the startup type. ChangeStartMode returned " + returnValue + ".");
						return false;
					}

					// This registry write runs only after ChangeStartMode has already set
					// Automatic. It needs write access under HKLM. A missing service key returns
					// false, but the start mode stays changed.
					if (startUpType == ServiceStartupType.AutomaticDelayedStart)
					{
						using (var serviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + service.ServiceName, true))
						{
							if (serviceKey == null)
							{
								this._logContext.Log.Error("Failed to change the startup type. Service registry key not found.");
								return false;
							}
							serviceKey.SetValue("DelayedAutostart", 1, RegistryValueKind.DWord);
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				this._logContext.Log.Error("Failed to change the startup type. Failed with the exception " + ex.Message + ".");
			}

			return false;
		}

		/// <summary>
		/// Every instance of every named process is tried, and the loop keeps going after failures.
		/// The result is false if any Kill throws or any process is still alive 5 seconds after
		/// Kill. A name with no running process is only logged, and an empty list returns true.
		/// Exceptions from GetProcessesByName are not caught here.
		/// </summary>
		public bool KillProcesses(List<string> processesToKill)
		{
			bool result = true;

			_logContext.Log.Information("PrivilegedCmdProvider.KillProcesses(" + string.Join(",", processesToKill) + ")");

			foreach (
				var processName in processesToKill)
			{
				var processes = _processWrapperFactory.GetProcessesByName(processName);

				if (processes.Length == 0)
				{
					_logContext.Log.Information("PrivilegedCmdProvider.KillProcesses Not found:" + processName);
					continue;
				}

				foreach (var process in processes)
				{
					try
					{
						_logContext.Log.Information(string.Format("PrivilegedCmdProvider.KillProcesses Name:{0}, Id:{1}", process.ProcessName, process.Id));

						process.Kill();

						if (!process.WaitForExit(TimeSpan.FromSeconds(5)))
						{
							_logContext.Log.Information(string.Format("PrivilegedCmdProvider.KillProcesses failed Name:{0}, Id:{1}, WaitForExit failed",
								process.ProcessName, process.Id));

							result = false;
						}
					}
					catch (Exception ex)
					{
						_logContext.Log.Information(string.Format("PrivilegedCmdProvider.KillProcesses failed Name:{0}, Id:{1}, Exception:{2}",
							process.ProcessName, process.Id, ex.Message));

						result = false;
					}
				}
			}

			return result;
		}

		
		/// <summary>
		/// Reads HKLM's Uninstall key in both the 32-bit and 64-bit registry views. It keeps only
		/// subkeys named like a braced GUID that have both DisplayName and DisplayVersion. Nothing
		/// removes duplicates, so a product may appear once per view. A failing subkey is logged
		/// and skipped; a failure elsewhere ends the scan but still returns what was collected.
		/// </summary>
		public IList<MsiProduct> GetMsiProducts(InstallerType installer = InstallerType.Msi,
			IRegistry registry = null)
		{
			List<MsiProduct> listProductInfo = new List<MsiProduct>();
			try
			{
				if (registry == null)
				{
					// When no registry is passed, a new RegistryWrap is used, independent of the
					// registry given to the constructor.
					registry = (IRegistry)new RegistryWrap();
				}
				List<RegistryView> support = new List<RegistryView>()
				{
					RegistryView.Registry32,
					RegistryView.Registry64
				};
				foreach (RegistryView view in support)
				{
					using (IRegistryKey installedProductsKeys = registry.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, view))
					{
						if (installedProductsKeys == null)
						{
							continue;
						}

						using (IRegistryKey uninstallKey = installedProductsKeys.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
						{
							if (uninstallKey == null)
							{
								continue;
							}

							foreach (string subKeyName in uninstallKey.GetSubKeyNames().Where(k => SubKeyRegex.IsMatch(k)))
							{
								try
								{
									using (IRegistryKey regKeyProduct = uninstallKey.OpenSubKey(subKeyName))
									{
										object displayName = regKeyProduct.GetValue("DisplayName");
										object displayVersion = regKeyProduct.GetValue("DisplayVersion");
										if (displayName != null && displayVersion != null)
										{
											listProductInfo.Add(new MsiProduct()
											{
												ProductName = displayName.ToString(),
												ProductCode = regKeyProduct.Name.Split('\\').Last(),
												ProductVersion = displayVersion.ToString(),
												Publisher = regKeyProduct.GetValue("Publisher")?.ToString()
											});
										}
									}
								}
								catch (Exception ex)
								{
									_logContext.Log.Error($"Exception thrown executing PrivilegedCmdProvider.GetInstalledProducts sub-key operation, exception = {ex}");
								}
							}
						}
					}
				}

			}
			catch (Exception ex)
			{
				_logContext.Log.Error($"Exception thrown executing PrivilegedCmdProvider.GetInstalledProducts, exception = {ex}");
			}
			return listProductInfo;
		}

		/// <summary>
		/// Blocks until the process exits, with no timeout. A null command returns 1 without
		/// starting anything. A Win32Exception, such as one for a missing executable, returns its
		/// ErrorCode. Other exceptions return their HResult, or -1 when that is zero.
		/// </summary>
		private int RunCommand(string command, string argument)
		{
			_logContext.Log.Information("PrivilegedCmdProvider.RunCommand('" + command + "', '" + argument + "')");

			if (command == null)
			{
				return 1;
			}

			using (IProcessWrapper process = _processWrapperFactory.Create())
			{
				try
				{
					ProcessStartInfo startInfo = new ProcessStartInfo()
					{
						WindowStyle = ProcessWindowStyle.Hidden,
						FileName = command,
						Arguments = argument
					};

					process.StartInfo = startInfo;

					process.Start();
					process.WaitForExit();
				}
				catch (Win32Exception ex)
				{
					_logContext.Log.Error("PrivilegedCmdProvider.RunCommand failed: " + ex.Message);

					return ex.ErrorCode;
				}
				catch (Exception ex)
				{
					_logContext.Log.Error("PrivilegedCmdProvider.RunCommand failed: " + ex.Message);

					return (ex.HResult != 0 ? ex.HResult : -1);
				}

				// Read only after WaitForExit has returned, so the process has ended.
				return process.ExitCode;
			}
		}

		/// <summary>
		/// Loading a certificate fails for a file that carries none; that failure, and any
		/// exception from ValidateExtensions, counts as invalid.
		/// </summary>
		private bool IsFileSignatureValid(string fileName)
		{
			try
			{
				using (
					X509Certificate2 certificate = new X509Certificate2(fileName))
				{
					return (new AuthenticationManager(_logContext, _settings)).ValidateExtensions(fileName, certificate);
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// A rooted path such as C:\x\setup.exe is returned unchanged. A relative one such as
		/// setup.exe throws, and RunInstallCommand turns that into 1603.
		/// </summary>
		private static string GetInstallCommand(string path)
		{
			if (!Path.IsPathRooted(path))
			{
				throw new Exception("Installer path is not an absolute path: " + path);
			}
			return path;
		}

		/// <summary>
		/// taskkill's exit code is ignored, so the install or uninstall goes ahead whether or not
		/// mmc.exe was running.
		/// </summary>
		private void DoBeforeAnyInstallOrUninstallOperation()
		{
			// Stop the Mmc (Microsoft Management Console) process, which may occur during MSI operation,
			// and the handle of the file being installed will be occupied.
			RunCommand("taskkill", "/F /IM mmc.exe");
		}
	}
}

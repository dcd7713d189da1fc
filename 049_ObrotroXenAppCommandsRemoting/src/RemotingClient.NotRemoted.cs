/*
 * Fills in the task interface members that have no remote counterpart with methods that throw
 * straight away. NotRemoted builds the exception from a contract name and an operation name. Each
 * member throws it without looking at its input, so callers get NotSupportedException before any
 * message leaves the client. The members are grouped by contract: application, farm, printer,
 * server, session and streaming.
 */
using System;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands.Remoting
{
	/// <summary>
	/// The task members that the remoting contracts (I*TasksService) have no operation for: the service
	/// answers none of them, so the client refuses them before contacting it. IMA's state is checked by
	/// the service on every remoted call, which answers access denied when IMA is not initialized.
	/// </summary>
	public partial class RemotingClient
	{
		/// <summary>
		/// The exception is returned rather than thrown, so each caller writes throw itself and
		/// methods with a return type still compile. For ("IFarmTasksService", "GetHmrTest") the
		/// message is "IFarmTasksService has no GetHmrTest operation: it cannot be run on a remote
		/// server."
		/// </summary>
		private static NotSupportedException NotRemoted(string contract, string operation)
		{
			return new NotSupportedException(contract + " has no " + operation + " operation: it cannot be run on a remote server.");
		}

		/// <summary>
		/// The contract and operation names are literal strings, so renaming a method here leaves
		/// its message unchanged.
		/// </summary>
		public GetAppServerBindingResults GetAppServerBinding(GetAppParams input)
		{
			throw NotRemoted("IAppTasksService", "GetAppServerBinding");
		}

		public TaskResults SetAppServerBinding(SetAppServerBindingParams input)
		{
			throw NotRemoted("IAppTasksService", "SetAppServerBinding");
		}

		public GetIconStreamResults GetIconStream(GetIconStreamParams input)
		{
			throw NotRemoted("IAppTasksService", "GetIconStream");
		}

		public bool IsImaNetInitialized()
		{
			// This member throws as well, so it cannot be used to check IMA's state over remoting;
			// a caller that probes it gets NotSupportedException, not false.
			throw NotRemoted("IFarmTasksService", "IsImaNetInitialized");
		}

		public GetFarmConfigurationResults GetFarmConfiguration(FarmConfigurationTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "GetFarmConfiguration");
		}

		public TaskResults SetFarmConfiguration(FarmConfigurationTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "SetFarmConfiguration");
		}

		public GetHmrTestResults GetHmrTest(GetHmrTestParams input)
		{
			throw NotRemoted("IFarmTasksService", "GetHmrTest");
		}

		public TaskResults NewHmrTest(HmrTestTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "NewHmrTest");
		}

		public TaskResults SetHmrTest(HmrTestTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "SetHmrTest");
		}

		public TaskResults RemoveHmrTest(HmrTestTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "RemoveHmrTest");
		}

		/// <summary>
		/// Virtual IP range members take GetFarmParams for reads and VirtualIPRangeTaskParams for
		/// changes, but none of them reads either.
		/// </summary>
		public GetVirtualIPRangeResults GetVirtualIPRange(GetFarmParams input)
		{
			throw NotRemoted("IFarmTasksService", "GetVirtualIPRange");
		}

		public TaskResults NewVirtualIPRange(VirtualIPRangeTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "NewVirtualIPRange");
		}

		public TaskResults RemoveVirtualIPRange(VirtualIPRangeTaskParams input)
		{
			throw NotRemoted("IFarmTasksService", "RemoveVirtualIPRange");
		}

		/// <summary>
		/// Testing a license server is refused like the rest of the farm group, even though it
		/// returns TaskResults rather than a read result.
		/// </summary>
		public TaskResults TestLicenseServer(LicenseServerParams input)
		{
			throw NotRemoted("IFarmTasksService", "TestLicenseServer");
		}

		/// <summary>
		/// Every member of the printer group from here to the driver mappings throws with
		/// IPrinterTasksService as the contract.
		/// </summary>
		public GetPrinterResults GetPrinter(GetPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "GetPrinter");
		}

		public TaskResults UpdatePrintServer(UpdatePrintServerParams input)
		{
			throw NotRemoted("IPrinterTasksService", "UpdatePrintServer");
		}

		public GetPrintServerResults GetPrintServer(GetPrintServerParams input)
		{
			throw NotRemoted("IPrinterTasksService", "GetPrintServer");
		}

		public TaskResults ImportPrintServer(ImportPrintServerParams input)
		{
			throw NotRemoted("IPrinterTasksService", "ImportPrintServer");
		}

		/// <summary>
		/// RemovePrintServer takes ImportPrintServerParams, the same type as ImportPrintServer; the
		/// parameter is unread either way.
		/// </summary>
		public TaskResults RemovePrintServer(ImportPrintServerParams input)
		{
			throw NotRemoted("IPrinterTasksService", "RemovePrintServer");
		}

		public GetClientPrinterResults GetClientPrinter(GetClientPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "GetClientPrinter");
		}

		public TaskResults NewClientPrinter(NewClientPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "NewClientPrinter");
		}

		public TaskResults RemoveClientPrinter(GetClientPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "RemoveClientPrinter");
		}

		public TaskResults ResetClientPrinter(GetClientPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "ResetClientPrinter");
		}

		/// <summary>
		/// The session printers of policies; GetSessionPrinter on the class lists those of a session.
		/// </summary>
		GetSessionPrinterResults IPrinterTasks.GetSessionPrinter(GetSessionPrinterParams input)
		{
			// As an explicit implementation this is reached only through an IPrinterTasks
			// reference; a call on a variable typed RemotingClient does not bind to it.
			throw NotRemoted("IPrinterTasksService", "GetSessionPrinter");
		}

		public TaskResults AddSessionPrinter(SetSessionPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "AddSessionPrinter");
		}

		public TaskResults SetSessionPrinter(SetSessionPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "SetSessionPrinter");
		}

		public TaskResults RemoveSessionPrinter(RemoveSessionPrinterParams input)
		{
			throw NotRemoted("IPrinterTasksService", "RemoveSessionPrinter");
		}

		public GetPrinterDriverCompatibilityResults GetPrinterDriverCompatibility(GetPrinterDriverCompatibilityParams input)
		{
			throw NotRemoted("IPrinterTasksService", "GetPrinterDriverCompatibility");
		}

		public TaskResults NewPrinterDriverCompatibility(NewPrinterDriverCompatibilityParams input)
		{
			throw NotRemoted("IPrinterTasksService", "NewPrinterDriverCompatibility");
		}

		public TaskResults SetPrinterDriverCompatibility(SetPrinterDriverCompatibilityParams input)
		{
			throw NotRemoted("IPrinterTasksService", "SetPrinterDriverCompatibility");
		}

		/// <summary>
		/// Remove members reuse the Get parameter types, as RemoveClientPrinter and
		/// RemovePrinterDriverMapping do; the argument is still ignored.
		/// </summary>
		public TaskResults RemovePrinterDriverCompatibility(GetPrinterDriverCompatibilityParams input)
		{
			throw NotRemoted("IPrinterTasksService", "RemovePrinterDriverCompatibility");
		}

		public GetPrinterDriverMappingResults GetPrinterDriverMapping(GetPrinterDriverMappingParams input)
		{
			throw NotRemoted("IPrinterTasksService", "GetPrinterDriverMapping");
		}

		public TaskResults NewPrinterDriverMapping(NewPrinterDriverMappingParams input)
		{
			throw NotRemoted("IPrinterTasksService", "NewPrinterDriverMapping");
		}

		public TaskResults SetPrinterDriverMapping(SetPrinterDriverMappingParams input)
		{
			throw NotRemoted("IPrinterTasksService", "SetPrinterDriverMapping");
		}

		public TaskResults RemovePrinterDriverMapping(GetPrinterDriverMappingParams input)
		{
			throw NotRemoted("IPrinterTasksService", "RemovePrinterDriverMapping");
		}

		public GetServerConfigurationResults GetServerConfiguration(ServerConfigurationTaskParams input)
		{
			throw NotRemoted("IServerTasksService", "GetServerConfiguration");
		}

		public TaskResults SetServerConfiguration(ServerConfigurationTaskParams input)
		{
			throw NotRemoted("IServerTasksService", "SetServerConfiguration");
		}

		/// <summary>
		/// Server counters are refused under IServerTasksService, while the session counters below
		/// are refused under ISessionTasksService.
		/// </summary>
		public GetServerCounterResults GetServerCounter(ServerTaskParams input)
		{
			throw NotRemoted("IServerTasksService", "GetServerCounter");
		}

		public GetSessionCounterResults GetSessionCounter(GetSessionCounterParams input)
		{
			throw NotRemoted("ISessionTasksService", "GetSessionCounter");
		}

		public TaskResults SetSessionCounter(SetSessionCounterParams input)
		{
			throw NotRemoted("ISessionTasksService", "SetSessionCounter");
		}

		/// <summary>
		/// The streaming group ends the class: offline licenses and profile programs both throw
		/// with IStreamingTasksService.
		/// </summary>
		public GetOfflineLicenseResults GetOfflineLicense(GetOfflineLicenseParams input)
		{
			throw NotRemoted("IStreamingTasksService", "GetOfflineLicense");
		}

		public GetProfileAppResults GetProfileApp(GetProfileAppParams input)
		{
			throw NotRemoted("IStreamingTasksService", "GetProfileApp");
		}
	}
}

/*
 * Forwards name, status, start, stop, wait and dispose calls unchanged to the single
 * ServiceController it wraps and owns.
 */
using System;
using System.ServiceProcess;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
	public class ServiceControllerWrapper : IServiceControllerWrapper
	{
		private readonly ServiceController _serviceController;

		public ServiceControllerWrapper(ServiceController serviceController)
		{
			_serviceController = serviceController;
		}

		public string ServiceName => _serviceController.ServiceName;

		public ServiceControllerStatus Status => _serviceController.Status;

		public void Stop()
		{
			_serviceController.Stop();
		}

		public void Start()
		{
			_serviceController.Start();
		}

		/// <summary>
		/// Throws the library's timeout exception when the status is not reached in time, instead
		/// of returning a flag.
		/// </summary>
		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			_serviceController.WaitForStatus(desiredStatus, timeout);
		}

		public void Dispose()
		{
			_serviceController.Dispose();
		}
	}
}

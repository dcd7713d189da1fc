/*
 * Starts Windows services by name through ServiceController, logging progress and reporting the
 * outcome as a bool instead of throwing.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Core
{
    using System;
    using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
    using System.ServiceProcess;

    internal class ServiceManager : IServiceManager
    {
        private readonly ILog _log;

        /// <summary>
        /// Upper bound on the wait after Start; a service that is still not Running when it elapses
        /// counts as a failure.
        /// </summary>
        private const int SecondsToWaitForService = 10;

        internal ServiceManager(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>True if the service was started, or the service is already started. False otherwise.</returns>
        public bool Start(string serviceName)
        {
            try
            {
                var serviceController = new ServiceController(serviceName);

                if (serviceController.Status == ServiceControllerStatus.Running)
                {
                    _log.Write(Common.LogEntryType.Information, serviceName + " is already running.");
                    return true;
                }

                _log.Write(Common.LogEntryType.Information, "Starting " + serviceName + ".");

                serviceController.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException after the wait
                // elapses; the catch turns that into false even though the start request was
                // already issued.
                serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(SecondsToWaitForService));

                _log.Write(Common.LogEntryType.Progress, "Started " + serviceName + ".");

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as an unknown service name or a timeout, is logged with the
                // exception and reported as false.
                _log.Write(Common.LogEntryType.Error, "Failed to start {0} : {1}", serviceName, ex);
                return false;
            }
        }
    }
}

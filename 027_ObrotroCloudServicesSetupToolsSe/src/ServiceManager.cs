/*
 * Starts a Windows service by name and returns whether it ended up running, logging each step. Any
 * exception, including a wait that runs out, is caught, logged and returned as false.
 */
using System;
using System.ServiceProcess;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    using AgentFoundation = Obrotro.CloudServices.AgentFoundation.Common;

    internal class ServiceManager : IServiceManager
    {
        /// <summary>
        /// Maximum time WaitForStatus waits for the service to reach Running after Start.
        /// </summary>
        private const int SecondsToWaitForService = 10;
        private readonly AgentFoundation.Logging.ILogger _logger;

        internal ServiceManager(AgentFoundation.Logging.ILogger logger)
        {
            // A null logger is rejected at construction, so the methods can log without checking.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public bool Start(string serviceName)
        {
            try
            {
                var controller = new ServiceController(serviceName);
                // A service that is already running counts as success and is not started again.
                if (controller.Status == ServiceControllerStatus.Running)
                {
                    _logger.Information("ServiceManager: " + serviceName + " is already running.");
                    return true;
                }

                _logger.Information("ServiceManager: Starting " + serviceName + ".");
                controller.Start();
                // If the service isn't running within 10 seconds, WaitForStatus throws a timeout
                // exception, which the catch below turns into false.
                controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(SecondsToWaitForService));

                // Success after a start is logged at Warning level, not Information.
                _logger.Warning("ServiceManager: Started " + serviceName + ".");
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("ServiceManager Failed to start {0} : {1}", serviceName, ex);
                return false;
            }
        }
    }
}

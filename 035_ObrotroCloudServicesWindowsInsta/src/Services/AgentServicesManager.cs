/*
 * Checks, starts and changes the status of Windows services named in AgentServiceInfo lists.
 * Existence checks compare names case-insensitively against a snapshot of installed services from
 * the service controller factory, which defaults to ServiceControllerWrapperFactory when none is
 * passed in. Status changes for present services go through a privileged install-operations client
 * wrapped in WcfRetry, and the services whose change reported false are returned.
 * EnsureServiceIsStarted works locally instead, starting a service that is not running and waiting
 * up to two minutes for it to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.WindowsInstaller.Settings;
using Obrotro.CloudServices.WindowsInstaller.Tools;

namespace Obrotro.CloudServices.WindowsInstaller.Services
{
	public sealed class AgentServicesManager : IAgentServicesManager
    {
        private readonly ILogContext _logger;
        private readonly IPrivilegedInstallOperationsCmdClient _privilegedInstallOperationsCmdClient;
        private readonly IWindowsInstallerSettings _settings;
        private readonly IServiceControllerWrapperFactory _serviceControllerWrapperFactory;

        public AgentServicesManager(ILogContext logger,
            IPrivilegedInstallOperationsCmdClient privilegedInstallOperationsCmdClient,
            IWindowsInstallerSettings settings, 
            IServiceControllerWrapperFactory serviceControllerWrapperFactory = null)
        {
            _logger = logger;
            _privilegedInstallOperationsCmdClient = privilegedInstallOperationsCmdClient;
            _settings = settings;
            _serviceControllerWrapperFactory = serviceControllerWrapperFactory ?? new ServiceControllerWrapperFactory();
        }

        /// <summary>
        /// Returns the services whose status change failed. If anything throws, it logs the error
        /// and returns every input service, so on error the whole list is reported as failed.
        /// </summary>
        public IEnumerable<AgentServiceInfo> UpdateServicesStatus(IList<AgentServiceInfo> services, ServiceStatusType serviceStatusType)
        {
            try
            {
                return UpdateServiceStatusInternal(services, serviceStatusType);
            }
            catch (Exception exception)
            {
                _logger.Log.Error("UpdateComponentsServicesStatus failed: " + exception.Message);
                return services.AsEnumerable();
            }
        }

        /// <summary>
        /// Returns a new AgentServiceInfo for each entry with a non-empty ServiceName, holding only
        /// the name and Present; ProcessName is not copied. Entries with null or empty names are
        /// left out, and all checks share one service snapshot.
        /// </summary>
        public IEnumerable<AgentServiceInfo> GetAgentServicesInfo(IList<AgentServiceInfo> services)
        {
            var info = _serviceControllerWrapperFactory.GetServices().ToList();

            var servicesInfo = new List<AgentServiceInfo>();
            foreach (var service in services.Where(s => !string.IsNullOrEmpty(s.ServiceName)).Select(s => s.ServiceName))
            {
                servicesInfo.Add(new AgentServiceInfo()
                    {ServiceName = service, Present = ServiceExist(service, info)});
            }

            _logger.Log.Information("GetAgentServicesInfo, servicesInfo=" + string.Join(Environment.NewLine, servicesInfo.Select(s => string.Format("Name={0} Present={1}", s.ServiceName, s.Present))));

            return servicesInfo;
        }

        /// <summary>
        /// Services missing from the snapshot are skipped and never count as failures. The result
        /// is a deferred filter over the input list that keeps entries whose name matches a failed
        /// operation. For example, with A, B and C, where B is absent and C returns false, only C
        /// comes back.
        /// </summary>
        private IEnumerable<AgentServiceInfo> UpdateServiceStatusInternal(IList<AgentServiceInfo> services, ServiceStatusType serviceStatusType)
        {
            var stopServices = new List<ServiceStopOperation>();
            // The list is taken once and materialized, so every ServiceExist call below checks the
            // same list instead of querying the service controller again.
            var info = _serviceControllerWrapperFactory.GetServices().ToList();
            foreach(var service in services.Select(s => s.ServiceName))
            {
                if (ServiceExist(service, info))
                {
                    _logger.Log.Information(string.Format("UpdateComponentsServicesStatus status = {0} service = {1}", serviceStatusType, service));

                    // WcfRetry retries with the configured count and base delay. Only the status
                    // changes: startup type stays None (no action) and the command gets a 60 second
                    // timeout.
                    var result = WcfRetry.Do(() => _privilegedInstallOperationsCmdClient.UpdateServiceCommand(
                            new ServiceModel()
                            {
                                ServiceName = service,
                                ServiceStatus = serviceStatusType,
                                Startuptype = ServiceStartupType.None
                            },
                            ServiceStatusType.None,
                            ServiceStartupType.None,
                            TimeSpan.FromSeconds(60)),
                        _settings.WcfRetries, _settings.WcfBaseDelaysInSecs);

                    _logger.Log.Information(string.Format("UpdateComponentsServicesStatus status = {0} ", serviceStatusType) +
                                            string.Format("service = {0} result = {1}", service, result));

                    stopServices.Add(new ServiceStopOperation(){Name = service, Result = result});
                }
            }
            var failedToStop = stopServices.Where(r => r.Result == false).ToList();
            if (failedToStop.Count > 0)
            {
                _logger.Log.Error(string.Format("UpdateComponentsServicesStatus failed {0} the following services : ",
                    serviceStatusType) + string.Join(",", stopServices.Where(r => r.Result == false).Select(r => r.Name)));
            }

            // Failed names come from the same input list, so an exact compare finds them, and
            // duplicate entries with a failed name are all returned.
            return services.Where(m => failedToStop.Any(f => f.Name == m.ServiceName));
        }

        /// <summary>
        /// Pairs a service name with the boolean result of its status-change command.
        /// </summary>
        private struct ServiceStopOperation
        {
            public string Name { get; set; }
            public bool Result { get; set; }
        }

        public bool EnsureServiceIsStarted(string serviceName)
        {
            // A null or empty name returns false without touching the service controller.
            if (string.IsNullOrEmpty(serviceName))
            {
                return false;
            }

            // The wrapper is disposed on every path, including after an exception.
            using (var svc = _serviceControllerWrapperFactory.GetService(serviceName))
            {
                try
                {
                    // Reading Status for a service that does not exist throws, and the catch turns
                    // that into false.
                    var status = svc.Status;
                    if (status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }

                    _logger.Log.Error(serviceName + " service exists but is not running after attempted upgrade. Attempting to start service...");

                    svc.Start();
                    // WaitForStatus throws a timeout exception if two minutes pass first, so that
                    // case also ends in the catch and returns false.
                    svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));

                    if (svc.Status != ServiceControllerStatus.Running)
                    {
                        _logger.Log.Error(serviceName + " service exists but cannot be started.");
                        return false;
                    }

                    return true;

                }
                catch (Exception ex)
                {
                    _logger.Log.Error("Method EnsureServiceIsStarted Exception thrown, Message " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty name; otherwise it compares lower-cased names, so
        /// "Spooler" matches "spooler". When no list is passed in, it asks the factory for a fresh
        /// one on each call.
        /// </summary>
        public bool ServiceExist(string serviceName, IEnumerable<IServiceControllerWrapper> services = null)
        {
            if (services == null)
            {
                services = _serviceControllerWrapperFactory.GetServices();
            }
            return !string.IsNullOrEmpty(serviceName) &&
                   services.Any(x => x.ServiceName.ToLowerInvariant().Equals(serviceName.ToLowerInvariant()));
        }
    }
}

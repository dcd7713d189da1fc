/*
 * Contract for managing agent Windows services: updating or reading status for a list of service
 * descriptions, making sure a named service is running, and checking whether a service exists.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.WindowsInstaller.Tools;

namespace Obrotro.CloudServices.WindowsInstaller.Services
{
    public interface IAgentServicesManager
    {
        IEnumerable<AgentServiceInfo> UpdateServicesStatus(IList<AgentServiceInfo> services,
            ServiceStatusType serviceStatusType);
        IEnumerable<AgentServiceInfo> GetAgentServicesInfo(IList<AgentServiceInfo> services);
        bool EnsureServiceIsStarted(string serviceName);
        /// <summary>
        /// Callers may pass service wrappers they have already fetched, and leaving the argument
        /// null lets the implementation choose its own source.
        /// </summary>
        bool ServiceExist(string serviceName, IEnumerable<IServiceControllerWrapper> services = null);
    }
}

/*
 * Lists installed services as wrappers, or builds one wrapper for a named service.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public sealed class ServiceControllerWrapperFactory : IServiceControllerWrapperFactory
    {
        public IEnumerable<IServiceControllerWrapper> GetServices() => ServiceController.GetServices()
            .Select(s => new ServiceControllerWrapper(s));

        /// <summary>
        /// No existence check is made here; an unknown name fails only when the wrapper's status or
        /// commands are used.
        /// </summary>
        public IServiceControllerWrapper GetService(string serviceName) =>
            new ServiceControllerWrapper(new ServiceController(serviceName));
    }
}

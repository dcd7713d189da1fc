/*
 * Takes one snapshot of all installed services and returns it as an array of
 * ServiceControllerWrapper objects.
 */
using System.ServiceProcess;
using System.Linq;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public class ServiceControllerFactory : IServiceControllerFactory
    {
        public IServiceControllerWrapper[] GetServices()
        {
            return ServiceController.GetServices().Select(sc => new ServiceControllerWrapper(sc)).ToArray();
        }
    }
}

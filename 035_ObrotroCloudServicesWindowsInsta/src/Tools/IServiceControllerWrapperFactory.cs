/*
 * Contract that returns service controller wrappers, either as a sequence or one at a time by
 * service name.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public interface IServiceControllerWrapperFactory
    {
        IEnumerable<IServiceControllerWrapper> GetServices();
        IServiceControllerWrapper GetService(string serviceName);
    }
}

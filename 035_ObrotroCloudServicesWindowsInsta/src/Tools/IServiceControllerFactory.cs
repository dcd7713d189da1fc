/*
 * Contract that returns an array of service controller wrappers.
 */
namespace Obrotro.CloudServices.WindowsInstaller.Tools
{
    public interface IServiceControllerFactory
    {
        IServiceControllerWrapper[] GetServices();
    }
}

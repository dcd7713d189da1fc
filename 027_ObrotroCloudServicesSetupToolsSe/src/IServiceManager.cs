/*
 * Interface with one method that starts a service by name and returns a bool.
 */
namespace Obrotro.CloudServices.SetupTools.Setup
{
    public interface IServiceManager
    {
        bool Start(string serviceName);
    }
}

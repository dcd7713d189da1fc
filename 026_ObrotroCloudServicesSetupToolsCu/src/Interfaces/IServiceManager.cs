/*
 * Starts a service by name; UnregisterConnector contacts the watchdog only when this returns true.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IServiceManager
    {
        bool Start(string serviceName);
    }
}

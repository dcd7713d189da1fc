/*
 * Creates shared property managers for an application id, and service managers that start
 * services.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Interfaces
{
    public interface IManagerFactory
    {
        ISharedPropertyManager CreateSharedPropertyManager(string applicationId);

        IServiceManager CreateServiceManager(ILog log);
    }
}

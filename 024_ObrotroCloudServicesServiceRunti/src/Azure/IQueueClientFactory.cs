/*
 * Builds queue client wrappers from a connection string and path.
 */
namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface IQueueClientFactory
    {
        IQueueClientWrapper CreateFromConnectionString(string connectionString, string path);
    }
}

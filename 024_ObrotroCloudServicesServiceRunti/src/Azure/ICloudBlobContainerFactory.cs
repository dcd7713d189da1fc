/*
 * Creates container wrappers from a connection string and container name.
 */
namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface ICloudBlobContainerFactory
    {
        ICloudBlobContainerWrapper Create(string connectionString, string containerName);
    }
}

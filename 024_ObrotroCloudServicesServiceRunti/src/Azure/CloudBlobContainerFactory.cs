/*
 * Builds a container wrapper straight from a connection string and container name, parsing the
 * account again on every call.
 */
using Microsoft.WindowsAzure.Storage;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class CloudBlobContainerFactory : ICloudBlobContainerFactory
    {
        public ICloudBlobContainerWrapper Create(string connectionString, string containerName)
        {
            var container = CloudStorageAccount.Parse(connectionString).CreateCloudBlobClient().GetContainerReference(containerName);
            return new CloudBlobContainerWrapper(container);
        }
    }
}

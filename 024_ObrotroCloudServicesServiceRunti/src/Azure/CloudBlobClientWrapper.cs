/*
 * Wraps a storage blob client built once from a connection string, exposing its base address and
 * handing out container wrappers so callers depend only on the interfaces. A malformed connection
 * string makes the constructor throw.
 */
using System;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class CloudBlobClientWrapper : ICloudBlobClientWrapper
    {
        private readonly CloudBlobClient _blobClient;

        public CloudBlobClientWrapper(string connectionString)
        {
            _blobClient = CloudStorageAccount.Parse(connectionString).CreateCloudBlobClient();
        }

        public Uri BaseUri
        {
            get { return _blobClient.BaseUri; }
        }

        public ICloudBlobContainerWrapper GetContainerReference(string containerName)
        {
            var blobContainer = _blobClient.GetContainerReference(containerName);
            return new CloudBlobContainerWrapper(blobContainer);
        }
    }
}

using Microsoft.WindowsAzure.Storage.Blob;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    /// <summary>
    /// Wraps a block blob of a container, as <see cref="CloudBlobContainerWrapper"/> wraps the container.
    /// </summary>
    public interface ICloudBlockBlobWrapper
    {
    }

    public sealed class CloudBlockBlobWrapper : ICloudBlockBlobWrapper
    {
        private readonly CloudBlockBlob _blockBlob;

        public CloudBlockBlobWrapper(CloudBlockBlob blockBlob)
        {
            _blockBlob = blockBlob;
        }
    }
}

/*
 * Adapts a storage blob container to ICloudBlobContainerWrapper, exposing its address, block blob
 * wrappers, creation and permission calls. The synchronous members start the library's async
 * operations and block on them, holding the calling thread until storage answers.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class CloudBlobContainerWrapper : ICloudBlobContainerWrapper
    {
        private readonly CloudBlobContainer _blobContainer;

        public CloudBlobContainerWrapper(CloudBlobContainer blobContainer)
        {
            _blobContainer = blobContainer;
        }

        public Uri Uri
        {
            get { return _blobContainer.Uri; }
        }

        public ICloudBlockBlobWrapper GetBlockBlobReference(string blobName)
        {
            return new CloudBlockBlobWrapper(_blobContainer.GetBlockBlobReference(blobName));
        }

        public bool CreateIfNotExists(BlobRequestOptions requestOptions = null, OperationContext operationContext = null)
        {
            // GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException. The result is true only when this call created the container.
            return _blobContainer.CreateIfNotExistsAsync(requestOptions, operationContext).GetAwaiter().GetResult();
        }

        public Task<bool> CreateIfNotExistsAsync(BlobRequestOptions requestOptions = null, OperationContext operationContext = null)
        {
            return _blobContainer.CreateIfNotExistsAsync(requestOptions, operationContext);
        }

        public void SetPermissions(BlobContainerPermissions permissions, AccessCondition accessCondition = null,
            BlobRequestOptions options = null, OperationContext operationContext = null)
        {
            // Blocks like CreateIfNotExists; the given permissions replace the container's current
            // ones.
            _blobContainer.SetPermissionsAsync(permissions, accessCondition, options, operationContext).GetAwaiter().GetResult();
        }
    }
}

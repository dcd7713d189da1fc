/*
 * Container abstraction whose request options, operation contexts and access conditions pass
 * straight through to the storage library. Creation comes in blocking and task-based forms;
 * CloudBlobContainerWrapper's blocking form waits on the task.
 */
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface ICloudBlobContainerWrapper
    {
        Uri Uri { get; }
        ICloudBlockBlobWrapper GetBlockBlobReference(string blobName);
        bool CreateIfNotExists(BlobRequestOptions requestOptions = null, OperationContext operationContext = null);
        Task<bool> CreateIfNotExistsAsync(BlobRequestOptions requestOptions = null, OperationContext operationContext = null);
        void SetPermissions(BlobContainerPermissions permissions, AccessCondition accessCondition = null, BlobRequestOptions options = null, OperationContext operationContext = null);
    }
}

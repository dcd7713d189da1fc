/*
 * Blob client abstraction exposing the account base address and container references.
 */
using System;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface ICloudBlobClientWrapper
    {
        Uri BaseUri { get; }
        ICloudBlobContainerWrapper GetContainerReference(string containerName);
    }
}

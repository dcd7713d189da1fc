/*
 * Request naming a file-system path. The path is sanitized and capped at 8192 characters; the
 * sample value is a relative path.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.FileSystem
{
    public sealed class FileSystemOperationRequest
    {
        [Sanitize]
        [StringLength(8192)]
        public string Path { get; set; }
        internal static FileSystemOperationRequest Sample => new FileSystemOperationRequest()
        {
            Path = "samplerelativepath"
        };
    }
}

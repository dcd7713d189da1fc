/*
 * Outcome of a file system operation: Success (0) or Error (1).
 */
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.FileSystem
{
    public enum FileSystemOperationResult
    {
        Success,
        Error,
    }
}

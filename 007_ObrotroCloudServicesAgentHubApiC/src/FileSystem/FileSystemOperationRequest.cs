/*
 * Carries the single path a file system operation acts on.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.FileSystem;

public sealed class FileSystemOperationRequest
{
    public string Path { get; set; }
}

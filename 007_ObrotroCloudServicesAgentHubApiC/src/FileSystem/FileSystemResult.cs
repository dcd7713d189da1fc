/*
 * Pairs an operation result with one string message, unlike the list in FileSystemApiResult.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.FileSystem;

public class FileSystemResult
{
    public string Message { get; set; }

    public FileSystemOperationResult OperationResult { get; set; }
}

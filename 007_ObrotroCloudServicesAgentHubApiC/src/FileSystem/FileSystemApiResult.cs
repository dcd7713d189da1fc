/*
 * Pairs an operation result with a message list of untyped objects.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.FileSystem;

using System.Collections.Generic;

public class FileSystemApiResult
{
    public IList<object> Message { get; set; }

    public FileSystemOperationResult OperationResult { get; set; }
}

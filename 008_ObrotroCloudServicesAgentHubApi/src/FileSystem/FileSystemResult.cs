/*
 * File-system result carrying a single string message and a result enum.
 */
using Obrotro.CloudServices.AgentHub.Api.Maintenance;

namespace Obrotro.CloudServices.AgentHub.Api.FileSystem
{
    public class FileSystemResult
    {
        public string Message { get; set; }
        public FileSystemOperationResult OperationResult { get; set; }
        internal static FileSystemResult Sample => new FileSystemResult
        {
            Message = "result1",
            OperationResult = FileSystemOperationResult.Success
        };
    }
}

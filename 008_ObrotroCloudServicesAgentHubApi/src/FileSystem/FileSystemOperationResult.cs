namespace Obrotro.CloudServices.AgentHub.Api.FileSystem
{
    /// <summary>
    /// All file system operations (read and delete) will return this result.
    /// </summary>
    public enum FileSystemOperationResult
    {
        /// <summary>
        /// Zero means success.
        /// </summary>
        Success = 0,
        Error = 1
    }
}

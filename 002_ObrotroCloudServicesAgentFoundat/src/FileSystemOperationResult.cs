namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold File System operation result
    /// </summary>
    public enum FileSystemOperationResult
    {
        /// <summary>
        /// File operation was successful
        /// </summary>
        Success,

        /// <summary>
        /// File operation has errors in some stage.
        /// </summary>
        Error
    }
}

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold File System operation value.
    /// </summary>
    public enum FileSystemOperation
    {
        /// <summary>
        /// Move a file from the source location to the destination location (rename).
        /// </summary>
        FileMove,

        /// <summary>
        /// Copy content of a file to another file at different location.
        /// </summary>
        FileCopy,

        /// <summary>
        /// List contents of a file, i.e. Read the file.
        /// </summary>
        ListContents,

        /// <summary>
        /// List permissions associated with a file.
        /// </summary>
        ListPermissions,

        /// <summary>
        /// Delete a file from the disk.
        /// </summary>
        Delete,
    }
}

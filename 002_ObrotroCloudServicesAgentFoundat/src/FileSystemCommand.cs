namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold command request resource of File System.
    /// </summary>
    public sealed class FileSystemCommand
    {
        /// <summary>
        /// Type of operation to perform, allowed values: FileMove, FileCopy, ListContents, ListPermissions, Delete.
        /// </summary>
        public FileSystemOperation Operation { get; set; }

        /// <summary>
        /// Mandatory field, used in all the operations as a source/operational file.
        /// </summary>
        public string SourceFileName { get; set; }

        /// <summary>
        /// Optional field, used in FileCopy and FileMove as a destination file.
        /// </summary>
        public string DestFileName { get; set; }

        /// <summary>
        /// Optional field, used in FileRead operation, mark this true for reading a binary file, as in case of log.gz file.
        /// </summary>
        public bool? IsBinary { get; set; }

        /// <summary>
        /// Optional field, used in FileRead operation, maxSize has an upper-bound value of 1048576 bytes and default value of 102400 bytes (100KB), required if isBinary is true.
        /// </summary>
        public int? Maxsize { get; set; }
    }
}

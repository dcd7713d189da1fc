namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>Log State</summary>
    public enum LogFileState
    {
        /// <summary>
        /// Default value, zero.
        /// </summary>
        Invalid,

        /// <summary>Currently Active, can not be uploaded</summary>
        Active,

        /// <summary>Done with processing, and is ready to be uploaded</summary>
        Uploadable,

        /// <summary>
        /// Upload has succeeded.
        /// </summary>
        Uploaded,

        /// <summary>File has been deleted from disc</summary>
        Deleted
    }
}

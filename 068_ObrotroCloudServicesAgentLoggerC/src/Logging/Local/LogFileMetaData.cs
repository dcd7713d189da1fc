using System;
using System.IO;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// This class contains metadata information for log files.
    /// </summary>
    public class LogFileMetaData
    {
        /// <summary>
        /// Full file path of the log
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// File state.
        /// </summary>
        public LogFileState State { get; set; }

        /// <summary>
        /// File length in bytes.
        /// </summary>
        public long Length { get; set; }

        /// <summary>
        /// Lines in the log file.
        /// </summary>
        public long Lines { get; set; }

        /// <summary>
        /// File creation datetime in UTC.
        /// </summary>
        public DateTime CreationTimeUtc { get; set; }

        /// <summary>
        /// File last write datetime in UTC.
        /// </summary>
        public DateTime LastWriteTimeUtc { get; set; }
    }
}

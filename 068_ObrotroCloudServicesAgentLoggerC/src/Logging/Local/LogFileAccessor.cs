using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// Used to write multiple lines across different log files (Safely).
    /// </summary>
    public class LogFileAccessor : ILogFileAccessor
    {
        /// <summary>
        /// The tuple of log message and its equivalent metrics. Includes the size of the object.
        /// </summary>
        private struct LogMessageMetric
        {
            /// <summary>
            /// Log message
            /// </summary>
            public readonly string message;

            /// <summary>
            /// Message size
            /// </summary>
            public readonly int size;

            public LogMessageMetric(string message, int size)
            {
                this.message = message;
                this.size = size;
            }
        }

        private readonly ILoggerSettings _settings;

        /// <summary>
        /// Constructor for LogFileAccessor 
        /// </summary>
        /// <param name="settings">Logger settings.</param>
        public LogFileAccessor(ILoggerSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Write multiple lines to current log file. 
        /// This method also creates a new file if the current one is older than its MaximumDuration or is bigger than its MaximumLogFileSizeBytes.
        /// </summary>
        /// <param name="logMessages">Log messages</param>
        public void WriteLogsToInProgressLogFile(IEnumerable<string> logMessages)
        {
            if (logMessages == null)
            {
                throw new ArgumentNullException(nameof(logMessages));
            }

            // Materialized so the sequence is enumerated once, because it is iterated again below.
            logMessages = logMessages.ToList();
            if (!logMessages.Any())
            {
                return;
            }

            var logFileMetaData = LogFile.GetCurrentLogFile(_settings);
            var logsMetadata = logMessages
                .Where(message => !string.IsNullOrWhiteSpace(message))
                .Select(message => new LogMessageMetric(message, Encoding.UTF8.GetByteCount(message)))
                .ToArray();


            // Lets write lines blocks that fit a file
            var bufferFile = new List<string>();
            // Lets track remaining length
            var spaceLeftInFile = logFileMetaData.Length;
            // Also track the buffered size to be more efficient when copying by blocks.
            int bufferSize = 0;
            for (var i = 0; i < logsMetadata.Length; i++)
            {
                bufferSize += logsMetadata[i].size;
                // We want to be sure we don't write a fragmented line between two files, so we split line by line. 
                if ((bufferSize + spaceLeftInFile) <= (long)_settings.RegistrySettings.MaximumLogFileSizeBytes)
                {
                    bufferFile.Add(logsMetadata[i].message);
                    continue;
                }

                // When the first message alone exceeds the limit, this flushes an empty buffer and
                // the message is still written whole, to the current file if that is empty.
                logFileMetaData.AppendLines(bufferFile);
                // The file cannot take this message, so a file with content is rolled over, and the
                // checks go on from the length of the file now current and the message carried.
                logFileMetaData = LogFile.GetCurrentLogFile(_settings, true);
                spaceLeftInFile = logFileMetaData.Length;
                bufferFile.Clear();
                bufferSize = logsMetadata[i].size;
                bufferFile.Add(logsMetadata[i].message);
            }

            if (bufferFile.Any())
            {
                logFileMetaData.AppendLines(bufferFile);
            }
        }
    }
}

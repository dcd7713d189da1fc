using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core.Utilities;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// This class manages log files.
    /// </summary>
    internal class LogFile
    {
        /// <summary>
        /// Log prefix to generate file
        /// </summary>
        public const string Prefix = "AgentLoggerLog";

        /// <summary>
        /// Log file patter to search
        /// </summary>
        public const string Pattern = "AgentLoggerLog*.log";

        /// <summary>
        /// This method returns last log file metadata.
        /// </summary>
        /// <param name="settings">Logger settings</param>
        /// <param name="full">The caller's next line does not fit the file; a file with content is rolled over.</param>
        /// <returns>Returns last log file metadata</returns>
        public static LogFile GetCurrentLogFile(ILoggerSettings settings, bool full = false)
        {
            // Ensure we have a logfile.
            if (_instance == null || !File.Exists(_instance.FilePath))
            {
                // Reloading resumes any file left in InProgress, for example after a restart,
                // before a new one is created.
                _instance = LoadOrCreateLogFile(settings, null);
            }

            // Refresh to have updated file info metadata of this object.
            _instance.Refresh();
            // We might have to create a new file if reaching maximum age or maximum length.
            var minutesTimeSpan = TimeSpan.FromSeconds(settings.RegistrySettings.MaximumSecondsBeforeUploadable);
            // Rolls over when the file is older than MaximumSecondsBeforeUploadable, has reached
            // the maximum size, or is full for the caller's next line.
            if (_instance.CreationTimeUtc + minutesTimeSpan < DateTime.UtcNow || _instance.Length >= (long)settings.RegistrySettings.MaximumLogFileSizeBytes || (full && _instance.Length > 0))
            {
                // Move current in progress file inside log directory.
                MoveFile(_instance, settings);
                // Create a new log file.
                _instance = LoadOrCreateLogFile(settings, Path.GetFileName(_instance.FilePath));
            }

            return _instance;
        }

        /// <summary>
        /// This method appends lines to current log file.
        /// </summary>
        /// <param name="lines">Text lines to insert.</param>
        public void AppendLines(IEnumerable<string> lines)
        {
            File.AppendAllLines(FilePath, lines);
        }

        /// <summary>
        /// Load or creates the logfile, if loaded the last write accessor is updated, for create we make a best effort timestamp resolution based on seconds.
        /// lastFileName is used only with create, if provided, it should be the last file created to avoid collission.
        /// </summary>
        /// <param name="settings">Logger settings</param>
        /// <param name="lastFileName">Last file name to avoid collission.</param>
        /// <returns>Log file</returns>
        private static LogFile LoadOrCreateLogFile(ILoggerSettings settings, string lastFileName)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            var currentLogDirectory = Path.Combine(Directories.GetDirectoryInfo(LogFileLocation.Logs, settings).FullName, "InProgress");
            Directory.CreateDirectory(currentLogDirectory);
            // Get the log file path
            string filePath;
            var files = Directory.GetFiles(currentLogDirectory, Pattern, SearchOption.TopDirectoryOnly);
            if (files.Any())
            {
                filePath = files.First();
            }
            else
            {
                // TotalSeconds is fractional, so names usually carry a decimal part; the counter
                // only matters when two values print the same.
                var seconds = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                var  fileName = $"{Prefix}_{seconds}.log";
                var fileName2 = $"{Prefix}_{seconds}_{_collissionConsecutive}.log";
                if (lastFileName != null)
                {
                    // Matches both the plain and the suffixed form, so repeated clashes within one
                    // second keep counting upward: _1, then _2.
                    if (fileName == lastFileName || fileName2 == lastFileName)
                    {
                        _collissionConsecutive++;
                        fileName = $"{Prefix}_{seconds}_{_collissionConsecutive}.log";
                    }
                    else
                    {
                        _collissionConsecutive = 0;
                    }
                }
                else
                {
                    _collissionConsecutive = 0;
                }

                filePath = Path.Combine(currentLogDirectory, fileName);
                File.Create(filePath).Dispose();
            }

            // Length is zero even for a reloaded file that already has content, so callers call
            // Refresh to get the real size.
            return new LogFile {FilePath = filePath, Length = 0, CreationTimeUtc = DateTime.UtcNow, LastWriteTimeUtc = DateTime.UtcNow};
        }

        /// <summary>
        /// Moves the instance log file to inside the log directory.
        /// </summary>
        /// <param name="logFile">Instance logfile to move</param>
        /// <param name="settings">Logger settings</param>
        private static void MoveFile(LogFile logFile, ILoggerSettings settings)
        {
            var info = new FileInfo(logFile.FilePath);
            var destination = Path.Combine(Directories.GetDirectoryInfo(LogFileLocation.Logs, settings).FullName, Path.GetFileName(logFile.FilePath));
            // Moving into the logs folder is what fires the watcher there and queues the file for
            // upload.
            info.MoveTo(destination);
        }

        /// <summary>
        /// Holds current log file instance.
        /// </summary>
        private static LogFile _instance;

        /// <summary>
        /// Auto increment digit to avoid file name collission
        /// </summary>
        private static uint _collissionConsecutive = 0;

        /// <summary>
        /// Refresh file metadata with its filesystem equivalent.
        /// </summary>
        private void Refresh()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }

            var info = new FileInfo(FilePath);
            Length = info.Length;
            // Off Windows the file system gives the last status change as the creation time, which every append
            // moves on; the earliest time seen stays, so that the file still reaches its upload age.
            CreationTimeUtc = info.CreationTimeUtc < CreationTimeUtc ? info.CreationTimeUtc : CreationTimeUtc;
            LastWriteTimeUtc = info.LastWriteTimeUtc;
        }

        /// <summary>
        /// File path of this metadata
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// File length in bytes.
        /// </summary>
        public long Length { get; set; }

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

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core.Logging.Local;

namespace Obrotro.CloudServices.AgentLogger.Core.Utilities
{
    /// <summary>
    /// The logger's two folders, the logs folder (LogFileLocation setting) with the files still to upload and the
    /// archive (ArchiveFileLocation setting) with the uploaded ones, and the logger files in them.
    /// </summary>
    public static class Directories
    {
        /// <summary>
        /// The folder, created when missing.
        /// </summary>
        public static DirectoryInfo GetDirectoryInfo(LogFileLocation location, ILoggerSettings settings)
        {
            var path = location == LogFileLocation.Archive
                ? settings.RegistrySettings.ArchiveFileLocation
                : settings.RegistrySettings.LogFileLocation;
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Total bytes of the logger files directly in the folder.
        /// </summary>
        public static ulong GetDirectorySize(LogFileLocation location, ILoggerSettings settings)
        {
            return (ulong)LogFiles(location, settings).Sum(f => f.Length);
        }

        /// <summary>
        /// The oldest logger files of the folder, oldest first, at most chunk of them, as many as it takes for their
        /// sizes to add up to the given bytes. Without a size to reach (zero or less) the chunk oldest files are given.
        /// </summary>
        public static IList<FileInfo> GetOldestFilesToSatisfySize(LogFileLocation location, long size, uint chunk, ILoggerSettings settings)
        {
            var files = new List<FileInfo>();
            long total = 0;
            foreach (var file in LogFiles(location, settings).OrderBy(f => f.LastWriteTimeUtc).Take((int)Math.Min(chunk, int.MaxValue)))
            {
                if (size > 0 && total >= size)
                {
                    break;
                }

                files.Add(file);
                total += file.Length;
            }

            return files;
        }

        public static ulong MegabytesToBytes(double megabytes)
        {
            return (ulong)(megabytes * 1024 * 1024);
        }

        private static IEnumerable<FileInfo> LogFiles(LogFileLocation location, ILoggerSettings settings)
        {
            return GetDirectoryInfo(location, settings).GetFiles(LogFile.Pattern, SearchOption.TopDirectoryOnly);
        }
    }
}

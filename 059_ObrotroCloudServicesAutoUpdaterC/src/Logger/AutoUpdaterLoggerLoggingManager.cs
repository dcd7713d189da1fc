/*
 * Finds setup log files dated later than a given time in a temp log folder, and copies a single
 * log file into the plugin log folder under a timestamped name. GetLatestInstallLogFiles gets its
 * folder from InstallLogDirectoryPath, keeps files with one of three name prefixes, and compares
 * the date parsed from each name with the cutoff. Neither public method throws: both log the
 * exception, the search returns whatever it has collected so far, and the copy returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;

namespace Obrotro.CloudServices.AutoUpdater.Core.Logger
{
    /// <summary>
    ///     Manages the searching and storing of log files
    /// </summary>
    public sealed class AutoUpdaterLoggerLoggingManager
    {
        private readonly ILogContext _logger;

        public AutoUpdaterLoggerLoggingManager(ILogContext logger)
        {
            _logger = logger;
        }

        public IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime)
        {
            _logger.Log.Information("AutoUpdaterLoggerLoggingManager.GetLatestInstallLogFiles('" + dateTime.ToLongDateString() + "')");
            List<FileInfo> matchingFileInfos = new List<FileInfo>();
            try
            {
                DirectoryInfo installLogDirectory = new DirectoryInfo(InstallLogDirectoryPath());

                // StartsWith with a string argument is case-sensitive and uses the current
                // culture, so names that differ only in letter case are not picked up.
                IEnumerable<FileInfo> potentialFileInfos = installLogDirectory.GetFiles()
                                                                              .Where(f => f.Name.StartsWith("GALNOZOConnector_") || f.Name.StartsWith("EdgeService")
                                                                                                                            || f.Name.StartsWith("GALNOZOConnectorComponents"));

                // One extractor is reused for every file, and ProcessFile runs before each read of
                // Date, so every value read belongs to the current file.
                FileNameInfoExtractor extractor = new FileNameInfoExtractor();
                foreach(FileInfo internalFile in potentialFileInfos)
                {
                    extractor.ProcessFile(internalFile.FullName);
                    DateTime internalFileDateTime = FileNameInfoExtractor.ConvertToDateTime(extractor.Date);
                    // The comparison is strict, so a file dated exactly at the cutoff is left out.
                    if(internalFileDateTime > dateTime)
                    {
                        matchingFileInfos.Add(internalFile);
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.Log.Error("AutoUpdaterLoggerLoggingManager.GetLatestInstallLogFiles error, message=" + ex.Message);
            }

            return matchingFileInfos;
        }

        /// <summary>
        ///     Writes the event viewer logs to the plugins folder
        /// </summary>
        /// <param name="path">The path of the log file</param>
        /// <returns>True if the file was copied or there was nothing to copy; otherwise false.</returns>
        public bool CopyEventViewerLogsToPluginFolder(string path)
        {
            // A null or empty path copies nothing and still counts as success.
            if(string.IsNullOrEmpty(path))
            {
                return true;
            }

            try
            {
                _logger.Log.Information("AutoUpdaterLoggerLoggingManager.CopyEventViewerLogsToPluginFolder : Path : " + path + ".");
                // The name uses local time to the second, so two copies made within the same
                // second share a name, and the overwrite flag makes the second one replace the
                // first.
                string logFileName = $"AutoUpdater_{DateTime.Now:yyyyMMddHHmmss}.log";
                // The target is under CommonApplicationData. If the target folder does not exist,
                // File.Copy throws DirectoryNotFoundException, which the catch turns into false.
                string clonedLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\Logs\Plugins\AutoUpdater",
                                                    logFileName);

                File.Copy(path, clonedLogPath, true);
                return true;
            }
            catch(Exception e)
            {
                _logger.Log.Error($"AutoUpdaterLoggerLoggingManager.CopyEventViewerLogsToPluginFolder : Error, message={e.Message}");
                return false;
            }
        }

        private string InstallLogDirectoryPath()
        {
            // The machine-level TEMP variable is read because it is set by the machine setup and is not present
            // in the executing user's environment variables. Without a machine-level environment (off Windows) the
            // process temp folder is used, as AutoUpdaterLoggingManager does.
            string tempDirectory = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine) ?? Path.GetTempPath();
            // Session 0 or lower uses the machine temp folder as it is. Other sessions go through
            // the per-session check below.
            int sessionId = Process.GetCurrentProcess().SessionId;

            if(sessionId <= 0)
            {
                return Path.Combine(tempDirectory, @"ObrotroLogs\CloudServicesSetup\");
            }

            DirectoryInfo info = new DirectoryInfo(tempDirectory);
            string tempDirectoryName = info.Name;
            // When the temp folder's last segment equals the session id, as with a per-session
            // subfolder named after the session number, the parent is used. Example: session 2
            // with a temp folder ending in \2 resolves to the folder above it, so logs from every
            // session land in one place.
            if(!string.IsNullOrEmpty(tempDirectoryName) && (string.CompareOrdinal(sessionId.ToString(CultureInfo.CurrentCulture), tempDirectoryName) == 0))
            {
                DirectoryInfo tempDirectoryInfo = new DirectoryInfo(tempDirectory);
                if(tempDirectoryInfo.Parent != null)
                {
                    tempDirectory = tempDirectoryInfo.Parent.FullName;
                }
            }

            string logDirectory = Path.Combine(tempDirectory, @"ObrotroLogs\CloudServicesSetup\");
            // This log line is written only for non-zero sessions; the session 0 branch returns
            // without logging.
            _logger.Log.Information("Log folder for installation:" + logDirectory);
            return logDirectory;
        }
    }
}

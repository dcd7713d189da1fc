/*
 * Finds installer logs in the setup log folder under the temp directory and reports which
 * components logged exactly once after a given time. GetLatestInstallLogFiles resolves the folder
 * through InstallLogDirectoryPath, keeps files by name prefix and by the timestamp parsed from
 * each name, and GetNonRollbackProcess reduces that list to component names captured by
 * CleanUpFileName.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;
using Obrotro.CloudServices.WindowsInstaller.Logs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
    public sealed class AutoUpdaterLoggingManager : ILoggingManager
    {
        private readonly ILogContext _logger;

        // We have filename like: GALNOZOConnector_20150703153929_3340_MachineCatalogService_rollback.log
        // or GALNOZOConnector_20150601212602_60000_MSI_03e3edef_6167_4e02_adf5_fb119dd92c06.log
        // or GALNOZOConnector_20150601212601_36000_ObrotroBrokerComponents_x64_1.log
        //we need to extract MachineCatalogService.
        private static readonly Regex CleanUpFileName = new Regex(@"^[^_]+_\d{14}(?:_\d+)_(\w+?)(?:_rollback)?.log$",
            RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));

        public AutoUpdaterLoggingManager(ILogContext logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns a list of installer log files written after the time <paramref name="dateTime"/>
        /// (with one minute of tolerance), to verify if features installed successfully.
        /// Only files whose names start with GALNOZOConnector_, EdgeService or GALNOZOConnectorComponents are collected.
        /// </summary>
        /// <returns></returns>
        public IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime)
        {
            _logger.Log.Information("AutoUpdaterLoggingManager.GetLatestInstallLogFiles('" + dateTime.ToLongDateString() + "')");

            // Created before the try so that a missing log folder yields an empty list rather than
            // an exception.
            List<FileInfo> allLogFileInfos = new List<FileInfo>();
            try
            {
                DirectoryInfo currentDirInfo = new DirectoryInfo(InstallLogDirectoryPath());
                IEnumerable<FileInfo> files = currentDirInfo.GetFiles()
                    .Where(f => f.Name.StartsWith("GALNOZOConnector_") ||
                                f.Name.StartsWith("EdgeService") ||
                                f.Name.StartsWith("GALNOZOConnectorComponents"));

                FileNameInfoExtractor dataExtractor = new FileNameInfoExtractor();
                //Extract all files written no earlier than one minute before the given dateTime
                foreach (FileInfo file in files)
                {
                    // The shared extractor's Date is read only after ProcessFile has handled the
                    // current file's full path.
                    dataExtractor.ProcessFile(file.FullName);
                    // One minute of tolerance: with dateTime 10:00:00, a file whose name parses to
                    // 09:59:00 or later is kept, while 09:58:59 is skipped.
                    if (FileNameInfoExtractor.ConvertToDateTime(dataExtractor.Date) >= dateTime.AddMinutes(-1))
                        allLogFileInfos.Add(file);
                }
                return allLogFileInfos;
            }
            catch (DirectoryNotFoundException)
            {
                return allLogFileInfos;
            }
        }

        /// <summary>
        /// Builds the ObrotroLogs\CloudServicesSetup folder path under the temp directory, first
        /// removing a session-number subfolder when one is present.
        /// </summary>
        private string InstallLogDirectoryPath()
        {
            string tempPath = Path.GetTempPath();
            int sessionId = Process.GetCurrentProcess().SessionId;
            // Session 0 uses the temp path as is and is not logged.
            if (sessionId > 0)
            {
                // the temp folder may be a session subfolder of users/userId/AppData/Local/Temp
                var potentionalId = new DirectoryInfo(tempPath).Name;
                {
                    // When the temp folder's own name equals the session id, the log folder sits
                    // in its parent. For example, in session 2 a temp path ending in Temp\2
                    // becomes Temp.
                    if (!string.IsNullOrEmpty(potentionalId) && 0==string.CompareOrdinal(sessionId.ToString(CultureInfo.CurrentCulture),potentionalId))
                    {
                        var tempPathInfo = new DirectoryInfo(tempPath);
                        if (tempPathInfo.Parent != null)
                        {
                            tempPath = tempPathInfo.Parent.FullName;
                        }
                    }
                }
                var installLogPath = Path.Combine(tempPath, "ObrotroLogs\\CloudServicesSetup\\");
                _logger.Log.Information("Log folder for installation:" + installLogPath);
                return installLogPath;
            }

            return Path.Combine(tempPath, "ObrotroLogs\\CloudServicesSetup\\");
        }

        public IList<string> GetNonRollbackProcess(DateTime datetime)
        {
            IList<FileInfo> logFiles = GetLatestInstallLogFiles(datetime);
            if (logFiles == null)
                return null;

            // A file whose name fails the regex is dropped. A name with the _rollback suffix
            // captures the same group as the plain log, so MachineCatalogService with both a plain
            // and a rollback log counts twice and is excluded. Only names seen exactly once are
            // returned.
            return logFiles
                .Select(f => CleanUpFileName.Match(f.Name))
                .Where(m => m.Success)
                .Select(m => m.Groups[1].Value)
                .GroupBy(f => f)
                .Where(g => g.Count() == 1)
                .Select(g => g.Key)
                .ToList();
        }
    }
}

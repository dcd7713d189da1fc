/*
 * Finds installer logs to upload. Each GetLogFiles call first copies qualifying logs from a setup
 * folder under TEMP into the configured install-logs folder, skipping this while an MSI
 * installation runs. It then lists that folder's logs that lie past the stored watermark (a
 * timestamp plus a sequence number), oldest first, each wrapped with the same registry settings.
 * FileProcessed on a returned file advances the watermark, which narrows later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;

public class InstallLogsFileDataAccess : IPluginLogFileDataAccess
{
    private readonly ILoggerSettings _loggerSettings;
    private readonly ILogContext _logContext;
    private readonly ISettings _settings;
    private const string TempEnvVariable = "TEMP";

    public InstallLogsFileDataAccess(ILoggerSettings loggerSettings, ILogContext logContext, ISettings settings)
    {
        _loggerSettings = loggerSettings;
        _logContext = logContext;
        _settings = settings;
    }

    /// <summary>
    /// The result is lazy: listing, filtering and sorting happen when the caller iterates, outside
    /// this try block, so errors at that stage reach the caller without being logged here.
    /// </summary>
    public IEnumerable<IPluginLogFile> GetLogFiles()
    {
        try
        {
            CollectLogFiles();
            var installLogsFilePath = _loggerSettings.RegistrySettings.InstallLogsFileLocation;

            return GetNewFiles(new DirectoryInfo(installLogsFilePath))
                .Select(fi => new InstallLogPluginLogFile(fi.FullName, _settings));
        }
        catch (Exception exception)
        {
            _logContext.Log.Error($"Error reading log files in install logs plugin, {exception}");
            throw;
        }
    }

    /// <summary>
    /// Keeps files whose names parse, that were last written over five minutes ago, and that lie
    /// past the watermark. With a stored timestamp of 100 and sequence 2, files at 120, or at 100
    /// with sequence 3, pass. Files at 100 with sequence 2 or with none, and files at 90, do not.
    /// </summary>
    private IEnumerable<FileInfo> GetNewFiles(DirectoryInfo directoryInfo)
    {
        // Both lambdas share this extractor, so each one parses the current file again before
        // reading its fields.
        FileNameInfoExtractor dateExtractor = new();
        // The cutoff and the watermark are captured when this method runs, so FileProcessed calls
        // made during iteration leave the filter unchanged.
        var utcNowMinus5 = DateTime.UtcNow.AddMinutes(-5);
        var timeStamp = _settings.LastInstallLogUploadedTimeStamp;
        var consecutive = _settings.LastInstallLogUploadedConsecutive;
        return directoryInfo.EnumerateFiles("*.log", SearchOption.TopDirectoryOnly)


                            .Where(v => dateExtractor.ProcessFile(v.FullName) && dateExtractor.Date >= timeStamp && v.LastWriteTimeUtc < utcNowMinus5
                                                                              && (dateExtractor.Date > timeStamp || dateExtractor.Consecutive > consecutive))
                            .OrderBy(v =>
                            {
                                if (!dateExtractor.ProcessFile(v.FullName))
                                {
                                    return (ulong)v.LastAccessTimeUtc.Ticks;
                                }

                                // At timestamp 100, a file without a sequence gets key 99,
                                // sequence 1 gets 101 and sequence 2 gets 102, so the unnumbered
                                // file sorts first.
                                return dateExtractor.Consecutive != int.MinValue ? dateExtractor.Date + (ulong)dateExtractor.Consecutive : dateExtractor.Date - 1;
                            });
    }

    /// <summary>
    /// Selects TEMP logs whose name timestamp is at or after the watermark's, ignoring sequence
    /// numbers. A zero or unparsable watermark turns off the creation-day prefilter.
    /// </summary>
    private IEnumerable<FileInfo> GetNewFilesFromInstallationLogs(DirectoryInfo directoryInfo)
    {
        FileNameInfoExtractor dateExtractor = new();
        var timeStamp = _settings.LastInstallLogUploadedTimeStamp;
        var date = FileNameInfoExtractor.ConvertToDateTime(timeStamp);
        if (date != default)
        {
            date = date - TimeSpan.FromHours(1); //We are just taking an hour before, that just in case if the log files timestamp is not accurate.
        }

        return directoryInfo.EnumerateFiles("*.log", SearchOption.TopDirectoryOnly).Where(v =>
        {
            // Compares calendar days only, using local creation time.
            if (date != default && v.CreationTime.Date < date.Date)
            {
                return false;
            }

            if (!dateExtractor.ProcessFile(v.FullName))
            {
                return false;
            }

            return dateExtractor.Date >= timeStamp;
        });
    }

    private void CollectLogFiles()
    {
        try
        {
            if (IsMsiInstallationInProgress())
            {
                _logContext.Log.Warning("Installation in progress, will not collect installation files.");
                return;
            }

            // The machine-level TEMP is read because the service account's own TEMP may differ
            // from where the installer writes; where there is none, the process's temp folder is used.
            var tempFilePath = Environment.GetEnvironmentVariable(TempEnvVariable, EnvironmentVariableTarget.Machine) ?? Path.GetTempPath();

            if (tempFilePath == null)
            {
                return;
            }

            var tempInstallationFilePath = Path.Combine(tempFilePath, @"ObrotroLogs\CloudServicesSetup");

            var installationFilePath = _loggerSettings.RegistrySettings.InstallLogsFileLocation;

            if (!Directory.Exists(tempInstallationFilePath))
            {
                return;
            }

            var installationLogFiles = GetNewFilesFromInstallationLogs(new DirectoryInfo(tempInstallationFilePath));

            foreach (var installationLogFile in installationLogFiles)
            {
                var filePath = Path.Combine(installationFilePath, installationLogFile.Name);
                // Existing destination files are never overwritten, so each name is copied at most
                // once.
                if (!File.Exists(filePath))
                {
                    installationLogFile.CopyTo(filePath);
                }
            }
        }
        catch (Exception exception)
        {
            // Copy errors are logged and swallowed so the listing still runs, and files copied
            // before the error stay.
            _logContext.Log.Error($@"Error copying log files from TEMP directory, {exception}");
        }
    }

    private static bool IsMsiInstallationInProgress()
    {
        // Windows Installer holds this global mutex while an installation runs.
        return Mutex.TryOpenExisting(@"Global\_MSIExecute", out _);
    }
}

/*
 * Collects AutoUpdater event log entries newer than a timestamp kept in registry settings into a
 * temp file, then either uploads them together with new installation logs to the cloud or, when
 * the agent logger service is running, copies them to the local plugin folder instead. Main parses
 * the arguments, builds the settings and managers, picks the mode, gathers the pending paths and
 * dispatches to the upload or copy helpers. The static logger and the static event timestamp are
 * shared, so GetAutoUpdaterEventLogs must run before ProcessEventViewerLogs, which persists the
 * newest timestamp found. Exit codes are 10 when nothing is pending, 0 on success and -1 on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AutoUpdater.Core;
using Obrotro.CloudServices.AutoUpdater.Core.Logger;
using Obrotro.CloudServices.AutoUpdater.Core.Tools;
using Obrotro.CloudServices.AutoUpdater.Core.Updater;

namespace Obrotro.CloudServices.AutoUpdater.Logger
{
    internal sealed class Program
    {
        private const string AutoUpdaterLogName = "AutoUpdater";
        private const string AutoUpdaterSource = "AutoUpdater";
        private const string AgentLoggerServiceName = "ObrotroWorkspaceCloudAgentLogger";
        /// <summary>
        /// Returned when neither event entries nor installation logs are pending, so callers can
        /// tell "nothing to do" apart from 0 (work done) and -1 (failure).
        /// </summary>
        private const int AutoUpdaterLoggerCompleteExitCode = 10;
        /// <summary>
        /// Null until Main calls CreateLogger, which is why the catch in Main uses a
        /// null-conditional call.
        /// </summary>
        private static ILogContext _logger;

        // This will be passed from Auto mode upload to EventViewer mode operation as we could execute the operations on separate processes
        private static long _lastAutoUpdaterLogUploadedTimeStamp;

        /// <summary>
        ///  This is the main entry point to AutoUpdater Logger
        ///  It has two main jobs:
        ///  1. Upload the latest EventViewer logs on AutoUpdater service
        ///  2. Upload the latests installation logs
        /// </summary>
        /// <returns>The exit code value, 0 on success, any other value indicates failure of the operation</returns>
        private static async Task<int> Main(string[] args)
        {
            try
            {
                // Expected order is service id, service instance id, then the transaction id for
                // the logger; the exception is caught below and yields -1 without logging, because
                // the logger does not exist yet.
                if (args.Length != 3)
                {
                    throw new ArgumentException();
                }

                var serviceId = args[0];
                var serviceInstanceId = args[1];

                // Created before anything else because every helper below logs through the static
                // field.
                _logger = CreateLogger(args[2]);

                var registrySettings = new Settings(_logger);
                // GetFqdn throws when no name can be built, which also ends in the catch below
                // with -1.
                var loggerSettings = new AutoUpdaterLoggerSettings(registrySettings, GetFqdn(), GetIp(), serviceId, serviceInstanceId);
                var loggingManager = new AutoUpdaterLoggerLoggingManager(_logger);
                // A default token can never be cancelled, so uploads always run to completion or
                // failure.
                var cancellation = new System.Threading.CancellationToken();
                // A running agent logger service means Copy mode, where only event entries are
                // handed to the plugin folder and installation logs are skipped; otherwise
                // everything is uploaded directly.
                var mode = IsAgentLoggerRunning() ? AutoUpdaterLoggerMode.Copy : AutoUpdaterLoggerMode.Upload;

                _logger.Log.Information($"Starting execution, mode={mode}.");

                // Runs in both modes and also advances the static timestamp as a side effect.
                var autoUpdaterEventLogPath = GetAutoUpdaterEventLogs(registrySettings);
                var installLogPaths = mode == AutoUpdaterLoggerMode.Upload ? GetInstallLogs(registrySettings, loggingManager) : null;

                // In Copy mode installLogPaths is null, and the null-conditional plus "?? false"
                // treat that as an empty list.
                if (autoUpdaterEventLogPath == null && !(installLogPaths?.Any() ?? false))
                {
                    _logger.Log.Information($"Execution finished, mode={mode}, no logs to upload.");
                    return AutoUpdaterLoggerCompleteExitCode;
                }

                switch (mode)
                {
                    case AutoUpdaterLoggerMode.Upload:
                        var logManager = new AutoUpdaterCloudLogManager(loggerSettings, _logger, registrySettings);
                        // A null event path counts as success, and the short-circuit skips the
                        // upload entirely.
                        var uploadEventLogsSuccess = autoUpdaterEventLogPath == null || await ProcessEventViewerLogs(autoUpdaterEventLogPath, mode, logManager, registrySettings, loggingManager, cancellation).ConfigureAwait(false);
                        // Runs even when the event upload failed, so one failure does not block
                        // the other; installLogPaths is never null in this mode.
                        var installLogUploadSuccess = await UploadInstallLogs(logManager, registrySettings, installLogPaths, AutoUpdaterLoggerLogType.Installation, cancellation).ConfigureAwait(false);
                        return uploadEventLogsSuccess && installLogUploadSuccess ? 0 : -1;
                    // Reaching this case implies a non-null event path, because with no
                    // installation logs the check above would already have returned; no cloud log
                    // manager is needed, so null is passed.
                    case AutoUpdaterLoggerMode.Copy:
                        // Try to copy the log files to the local plugin folder
                        var copyLogsSuccess = await ProcessEventViewerLogs(autoUpdaterEventLogPath, mode, null, registrySettings, loggingManager, cancellation).ConfigureAwait(false);
                        return copyLogsSuccess ? 0 : -1;
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a bad argument count, maps to -1.
                _logger?.Log.Error($"Error executing AutoUpdater Logger Main, ex={ex}");
                return -1;
            }
        }

        /// <summary>
        /// Returns the path to the temp file with the event viewer entries on AutoUpdater Event Viewer Source.
        /// It returns null if there is no new log to upload
        /// </summary>
        private static string GetAutoUpdaterEventLogs(ISettings registrySettings)
        {
            // Starts at 1 and grows by one per written entry, so "greater than 1" means at least
            // one line; the logged count is one above the entry count, e.g. 3 entries log lines=4.
            ulong number = 1;
            string tempFile = null;
            try
            {
                using (var autoUpdaterEventLog = new EventLog(AutoUpdaterLogName) { Source = AutoUpdaterSource })
                {
                    // Created before reading entries so the catch can delete it if anything fails.
                    tempFile = Path.GetTempFileName();
                    using (var writer = new StreamWriter(tempFile))
                    {
                        var entries = autoUpdaterEventLog.Entries.Cast<System.Diagnostics.EventLogEntry>().ToList();

                        // The stored value is unsigned and is reinterpreted as DateTime ticks; the
                        // static field then becomes the running maximum.
                        _lastAutoUpdaterLogUploadedTimeStamp = (long) registrySettings.LastAutoUpdaterLogUploadedTimeStamp;
                        // File time 0 is 1601-01-01 UTC; a stored value at or below its ticks (for
                        // example 0) leaves the filter at that date, so every entry is included.
                        var defaultDateTime = DateTime.FromFileTimeUtc(0);
                        var lastInstallLogUploadedDateTime = defaultDateTime;

                        if (_lastAutoUpdaterLogUploadedTimeStamp > defaultDateTime.Ticks)
                        {
                            lastInstallLogUploadedDateTime = new DateTime(_lastAutoUpdaterLogUploadedTimeStamp);
                        }

                        // Strictly greater, so the entry carrying exactly the stored timestamp is
                        // not sent again.
                        foreach (var item in entries.Where(x => x.TimeWritten.Ticks > lastInstallLogUploadedDateTime.Ticks))
                        {
                            // This is the Core.Tools parser, not the System.Diagnostics type; it
                            // splits the message into a transaction id and the text.
                            var entryDetails = Core.Tools.EventLogEntry.Parse(item.Message);

                            // Each entry becomes one line with an ISO 8601 UTC time, the source as
                            // RoleName and the metadata wrapped between the %#...#% markers.
                            var logItem = "TimeStamp=" + item.TimeWritten.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture) +
                                          " %#Metadataitem#% RoleName=" + item.Source +
                                          " TransactionId=" + entryDetails.TransactionId +
                                          " Message=" + entryDetails.Message + " %#End#%";

                            writer.WriteLine(logItem);
                            number++;

                            // Calculate latest EventViewer log uploaded timestamp
                            if (item.TimeWritten.Ticks > _lastAutoUpdaterLogUploadedTimeStamp)
                            {
                                // Tracked in the same TimeWritten ticks used by the filter above,
                                // so the next run compares like with like.
                                _lastAutoUpdaterLogUploadedTimeStamp = item.TimeWritten.Ticks;
                            }
                        }
                    }

                    if (number > 1)
                    {
                        // We have logs to upload
                        _logger.Log.Information($"AutoUpdater event viewer execution logs to upload, lines={number}.");
                        // The file is left on disk here; ProcessEventViewerLogs deletes it after
                        // the upload or copy.
                        return tempFile;
                    }

                    // There is no log to upload, deleting the temp file
                    TryDeleteFile(tempFile);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Returning null makes Main treat event logs as absent, and the timestamp is not
                // persisted in that case.
                _logger.Log.Error(ex.ToString());
                TryDeleteFile(tempFile);
                return null;
            }
        }

        /// <summary>
        /// Best-effort delete: null or empty paths are ignored and errors are swallowed, so cleanup
        /// paths need no handling of their own.
        /// </summary>
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
                // Do nothing but acknowledge the exception
            }
        }

        /// <summary>
        /// Returns the installation log paths that need to be uploaded
        /// </summary>
        private static IList<string> GetInstallLogs(ISettings registrySettings, AutoUpdaterLoggerLoggingManager loggingManager)
        {
            // The stored value is decoded by FileNameInfoExtractor, the same type that later reads
            // dates from file names, so the stored and compared dates share one encoding.
            var lastInstallLogUploadedDateTime = FileNameInfoExtractor.ConvertToDateTime(registrySettings.LastInstallLogUploadedTimeStamp);
            return loggingManager.GetLatestInstallLogFiles(lastInstallLogUploadedDateTime).Select(fileInfo => fileInfo.FullName).ToList();
        }

        /// <summary>
        /// Processes the event viewer logs, taking either the upload or copy to local plugin folder actions
        /// </summary>
        private static async Task<bool> ProcessEventViewerLogs(string path, AutoUpdaterLoggerMode mode, AutoUpdaterCloudLogManager logManager, ISettings registrySettings, AutoUpdaterLoggerLoggingManager loggingManager, System.Threading.CancellationToken cancellationToken)
        {
            // An unrecognised mode leaves this false, which counts as failure.
            bool result = false;
            switch (mode)
            {
                case AutoUpdaterLoggerMode.Upload:
                    result = await logManager.UploadAsync(path, AutoUpdaterLoggerLogType.AutoUpdater, cancellationToken).ConfigureAwait(false);
                    break;
                case AutoUpdaterLoggerMode.Copy:
                    result = loggingManager.CopyEventViewerLogsToPluginFolder(path);
                    break;
                default:
                    break;
            }

            _logger.Log.Information($"Event viewer logs {mode} operation finished, result={result}.");
            // Deleted whether or not the operation succeeded; the entries can be rebuilt from the
            // event log next run.
            TryDeleteFile(path);

            // On failure the stored timestamp stays unchanged, so the same entries are picked up
            // again next run; on success a negative running value would be clamped to 0 before the
            // unsigned cast.
            if (!result)
            {
                // Exit on upload error
                return false;
            }

            // On last EventViewer log upload success, we should update the timestamp
            // _lastAutoUpdaterLogUploadedTimeStamp was shared between Auto and EventViewer modes
            registrySettings.LastAutoUpdaterLogUploadedTimeStamp = (ulong)(_lastAutoUpdaterLogUploadedTimeStamp > 0 ? _lastAutoUpdaterLogUploadedTimeStamp : 0);
            return true;
        }

        /// <summary>
        /// Uploads each one of the given installation logs in the given list
        /// </summary>
        private static async Task<bool> UploadInstallLogs(AutoUpdaterCloudLogManager logManager, ISettings registrySettings, IEnumerable<string> installLogPaths, AutoUpdaterLoggerLogType logType, System.Threading.CancellationToken cancellationToken)
        {
            // One extractor is reused; each ProcessFile call refreshes its Date.
            var fileNameInfoExtractor = new FileNameInfoExtractor();
            bool installLogUploadSuccess = true;

            foreach (var installLogPath in installLogPaths)
            {
                // Try to upload installation logs
                if (!await logManager.UploadAsync(installLogPath, logType, cancellationToken).ConfigureAwait(false))
                {
                    // A failed upload marks the batch as failed but the remaining files are still
                    // tried, and the timestamp is not advanced for this file.
                    installLogUploadSuccess = false;
                    continue;
                }

                // Update the last install log upload timestamp
                if (fileNameInfoExtractor.ProcessFile(installLogPath) && fileNameInfoExtractor.Date > registrySettings.LastInstallLogUploadedTimeStamp)
                {
                    registrySettings.LastInstallLogUploadedTimeStamp = fileNameInfoExtractor.Date;
                }
            }

            _logger.Log.Information($"Installation logs upload operation finished, result={installLogUploadSuccess}.");

            return installLogUploadSuccess;
        }

        /// <summary>
        /// Builds host.domain unless the host name already ends with the domain, e.g. "srv01" with
        /// "corp.local" gives "srv01.corp.local"; an empty domain always matches, leaving the bare
        /// host name.
        /// </summary>
        private static string GetFqdn()
        {
            var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            var hostName = Dns.GetHostName();

            domainName = !hostName.EndsWith(domainName) ? hostName + "." + domainName : hostName;

            if (!String.IsNullOrEmpty(domainName))
            {
                return domainName;
            }

            // The exception propagates to Main, which returns -1.
            _logger.Log.Error("AutoUpdaterLogger: The edge server does not have a valid FQDN, please make sure it is added to a domain");
            throw new Exception("The Edge Server is not added to any domain");
        }

        /// <summary>
        /// Returns the first IPv4 address of the local host, or null when there is none or the
        /// lookup fails; the null is passed on into the settings.
        /// </summary>
        private static IPAddress GetIp()
        {
            try
            {
                return Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (Exception ex)
            {
                _logger.Log.Error($"Getting Ip failed: {ex}.");
                return null;
            }
        }

        /// <summary>
        /// Falls back to DummyLogContext, so the logger is never null after this call.
        /// </summary>
        private static ILogContext CreateLogger(string transactionId)
        {
            try
            {
                return new EventLoggerManager("LoggerAutoUpdater", "LoggerAutoUpdater", transactionId);
            }
            catch
            {
                return new DummyLogContext();
            }
        }

        /// <summary>
        /// Service names are compared case-insensitively; a missing service or any error yields
        /// false, which selects Upload mode.
        /// </summary>
        private static bool IsAgentLoggerRunning()
        {
            try
            {
                var service = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName.ToLowerInvariant().Equals(AgentLoggerServiceName.ToLowerInvariant()));
                return service?.Status == ServiceControllerStatus.Running;
            }
            catch (Exception ex)
            {
                _logger.Log.Error("IsAgentLoggerRunning failed: " + ex.Message);
                return false;
            }
        }
    }
}

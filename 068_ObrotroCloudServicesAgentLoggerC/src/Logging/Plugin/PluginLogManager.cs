/*
 * Periodically moves plugin log files into the local log buffer. StartAsync loops until cancelled:
 * it waits the configured frame interval, then collects each plugin's files under a shared size
 * budget with GetReadableLogFiles. It passes each file to WriteLogFile, which splits the file into
 * messages, formats them with the plugin's formatter, writes them to the local log manager and
 * then calls FileProcessed on the file. A failure in one cycle is logged, and the loop goes on to
 * the next cycle.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Utilities;
using Obrotro.CloudServices.AgentLogger.Common.Plugin;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentLogger.Core.Logging.Local;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    public class PluginLogManager : IPluginLogManager
    {
        private readonly ILoggerSettings _settings;
        private readonly ILocalLogManager _localLogManager;
        private readonly ILogContext _logContext;
        private readonly IEnumerable<IPlugin> _plugins;
        /// <summary>
        /// Intake budget in bytes, read once at construction. One running byte count is checked
        /// against it across all plugins within a single GetReadableLogFiles call.
        /// </summary>
        private readonly uint _maximumIntakeSizeInBytes;

        public PluginLogManager(ILoggerSettings settings, ILocalLogManager localLogManager, ILogContext logContext, IEnumerable<IPlugin> plugins)
        {
            _settings = settings;
            _localLogManager = localLogManager;
            _logContext = logContext;
            _plugins = plugins;
            _maximumIntakeSizeInBytes = _settings.RegistrySettings.MaximumIntakeFileSize;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Waiting first means the first pass happens one frame after start.
                    // Cancellation during the wait throws and is caught below, and the while
                    // condition then ends the loop.
                    await Task.Delay(TimeSpan.FromSeconds(_settings.RegistrySettings.MinimumSecondsInLogMessageFrame), cancellationToken);

                    IDictionary<IPlugin, IList<IPluginLogFile>> files = GetReadableLogFiles();
                    foreach (var pluginLogFile in files)
                    {
                        foreach (var pluginLogFileData in pluginLogFile.Value)
                        {
                            WriteLogFile(pluginLogFile.Key, pluginLogFileData, cancellationToken);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    _logContext.Log.Information("PluginLogManager : Cancelled by cancellation token.");
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the loop carries on with the next delay and
                    // pass.
                    _logContext.Log.Error($"Encountered an unexpected error while logging plugins : {ex}");
                }
            }
        }

        /// <summary>
        /// Builds a map from each plugin to the files to read in this cycle. The byte count in size
        /// carries across plugins in _plugins order, so once earlier plugins use up the budget,
        /// later ones get nothing in this cycle.
        /// </summary>
        internal IDictionary<IPlugin, IList<IPluginLogFile>> GetReadableLogFiles()
        {
            var pluginToLogDataMap = new Dictionary<IPlugin, IList<IPluginLogFile>>();
            long size = 0;

            foreach (var plugin in _plugins)
            {
                try
                {
                    if (plugin == null) { continue; }
                    // Checked before each plugin, so the loop stops only after size has gone past
                    // the budget, not when size merely equals it.
                    if (size > _maximumIntakeSizeInBytes) { break; }

                    var pluginLogFiles = plugin.PluginLogFileDataAccess.GetLogFiles().ToList();
                    if (!pluginLogFiles.Any()) { continue; }
                    // Example with a 100-byte budget and files of 40, 50 and 30 bytes: running
                    // totals of 40 and 90 stay below 100, so those two files are taken, then 120
                    // fails the test. Two files are taken, but size ends at 120 because the
                    // rejected file's length was already added, so the next plugin hits the break.
                    // A plugin's first file that is larger than the whole budget is still taken
                    // alone, even if earlier plugins have already used part of the budget.
                    var pluginLogFilesInMaxIntake = pluginLogFiles.TakeWhile((f, index) =>
                    {
                        // Ensure that we take the first log file at minimum.
                        if (index == 0 && f.Length > _maximumIntakeSizeInBytes)
                        {
                            size += f.Length;
                            return true;
                        }

                        return ((size += f.Length) < _maximumIntakeSizeInBytes);
                    }).ToList();

                    // A plugin whose first file fits the budget by itself but not the remaining
                    // budget still gets an entry here, with an empty list. A plugin whose listing
                    // throws gets no entry at all.
                    pluginToLogDataMap[plugin] = pluginLogFilesInMaxIntake;
                }
                catch (Exception e)
                {
                    _logContext.Log.Error($"Unable to get readable log files for {plugin?.PluginName} plugin : {e}");
                }
            }

            return pluginToLogDataMap;
        }

        /// <summary>
        /// For an uploadable plugin, reads the file into the local log buffer and then calls
        /// FileProcessed. For a plugin that is not uploadable, only FileProcessed runs.
        /// </summary>
        internal void WriteLogFile(IPlugin plugin, IPluginLogFile file, CancellationToken cancellationToken)
        {
            // Checked before each file, so cancellation stops the per-file loop, and the exception
            // reaches StartAsync's OperationCanceledException handler.
            cancellationToken.ThrowIfCancellationRequested();

            if (plugin.IsUploadable)
            {
                if (plugin.PluginName == "InstallLogs")
                {
                    _logContext.Log.Verbose("PluginLogManager.WriteLogFileToLogManager: " + file.FilePath);
                }
                try
                {
                    using (var streamSplitter = new StreamSplitter(file.FilePath, plugin.PluginLogFormatter.LogEndTag))
                    {
                        string streamSplitterMessage;
                        // offset is the 1-based number of the message within this file. It is
                        // passed to FormatLog along with the file's date string and file name.
                        ulong offset = 1;
                        // The splitter is built with the formatter's LogEndTag. Each piece
                        // ReadNext returns is formatted and buffered separately until ReadNext
                        // returns null.
                        while ((streamSplitterMessage = streamSplitter.ReadNext()) != null)
                        {
                            string formattedLog = plugin.PluginLogFormatter.FormatLog(streamSplitterMessage, file.LogDateAsString, file.LogFileName, offset);
                            _localLogManager.WriteLogMessageToBuffer(formattedLog);
                            offset++;
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    _logContext.Log.Warning("Unable to process file " + file.FilePath + " for plugin " + plugin.PluginName + " : Access is denied.");
                }
                catch (FileNotFoundException)
                {
                    _logContext.Log.Warning("Unable to process file " + file.FilePath + " for plugin " + plugin.PluginName + " : File not found.");

                }
                catch (IOException ex) when ((new[] { 32, 33 }).Contains(ex.HResult & 0xFFFF))
                {
                    // It is expected that the above exceptions can occur in normal operation of cloudservicesagent.
                }
                catch (Exception ex)
                {
                    // Only this catch returns early and skips FileProcessed. After an
                    // access-denied error, a file-not-found error or the filtered IOException (low
                    // 16 bits of HResult equal to 32 or 33), the method still goes on to call
                    // FileProcessed.
                    _logContext.Log.Warning("Unable to process file " + file.FilePath + " for plugin " + plugin.PluginName + " : " + ex.Message + ".");
                    return;
                }
            }

            try
            {
                // The catch messages below describe failures here as failed deletes. Errors are
                // logged rather than thrown, so the caller moves on to the next file.
                file.FileProcessed();
            }
            catch (UnauthorizedAccessException)
            {
                _logContext.Log.Warning("Unable to delete file " + file.FilePath + " for plugin " + plugin.PluginName + " : Access is denied.");
            }
            catch (IOException ex) when ((new[] { 32, 33 }).Contains(ex.HResult & 0xFFFF))
            {
                // It is expected that the above exceptions can occur in normal operation of cloudservicesagent.
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning("Unable to delete file " + file.FilePath + " for plugin " + plugin.PluginName + " : " + ex.Message + ".");
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core.Utilities;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// <para>
    /// Handles reading/deleting local log files, and crossreferencing them with the remote data.
    /// </para>
    /// <para>
    /// Also provides an interface to the filesystem for obtaining log files to upload and getting the current size of the logs.
    /// </para>
    /// </summary>
    public sealed class LocalLogManager : ILocalLogManager, IDisposable
    {
        /// <summary>
        /// The log context.
        /// </summary>
        private readonly ILogContext _logContext;

        /// <summary>
        /// The logger settings object.
        /// </summary>
        private readonly ILoggerSettings _settings;

        /// <summary>
        /// Log file accessor instance.
        /// </summary>
        private readonly ILogFileAccessor _logFileAccessor;

        /// <summary>
        /// Historical log proccessor instance.
        /// </summary>
        private readonly IHistoricalQueueProcessor _historicalQueueProcessor;

        /// <summary>
        /// Realtime queue processor instance.
        /// </summary>
        private readonly IRealtimeQueueProcessor _realtimeQueueProcessor;

        /// <summary>
        /// Archive administrator instance.
        /// </summary>
        private readonly IArchiveAdministrator _archiveAdministrator;

        /// <summary>
        /// The file system watcher instance
        /// </summary>
        private FileSystemWatcher _watcher;

        /// <summary>
        /// Our concurrent queue of log messages. To be read into memory and written to disk when needed.
        /// </summary>
        private Utilities.LogBufferBlock _logMessages;

        /// <summary>
        /// Creates an instance of a LocalLogManager.
        /// </summary>
        /// <param name="logContext">The log context.</param>
        /// <param name="settings">The ILoggerSettings object.</param>
        /// <param name="logFileAccessor">The ILogFileAccessor object.</param>
        /// <param name="historicalQueueProcessor">The IHistoricalQueueProcessor object.</param>
        /// <param name="realtimeQueueProcessor">The IRealtimeQueueProcessor object.</param>
        /// <param name="archiveAdministrator">The IArchiveAdministrator object.</param>
        public LocalLogManager(ILogContext logContext,
            ILoggerSettings settings,
            ILogFileAccessor logFileAccessor,
            IHistoricalQueueProcessor historicalQueueProcessor,
            IRealtimeQueueProcessor realtimeQueueProcessor,
            IArchiveAdministrator archiveAdministrator)
        {
            _logContext = logContext;
            _settings = settings;
            _logFileAccessor = logFileAccessor;
            _historicalQueueProcessor = historicalQueueProcessor;
            _realtimeQueueProcessor = realtimeQueueProcessor;
            _archiveAdministrator = archiveAdministrator;
        }

        /// <summary>
        /// Initialize the logger, file system watcher and start backgorund cycle.
        /// </summary>
        public void Initialize()
        {
            var logDirectoryInfo = Directories.GetDirectoryInfo(LogFileLocation.Logs, _settings);
            var utcNow = DateTime.UtcNow;
            _logMessages = new Utilities.LogBufferBlock(_settings);
            _archiveAdministrator.Initialize();
            // The current time is taken again here rather than reusing utcNow, so the historical
            // cutoff can be slightly later than the time logged below.
            _historicalQueueProcessor.Initialize(logDirectoryInfo, DateTime.UtcNow);
            try
            {
                _watcher = new FileSystemWatcher
                {
                    Path = logDirectoryInfo.FullName,
                    Filter = LogFile.Pattern
                };

                // Only files landing directly in the logs folder raise this event; rolled-over
                // files arrive through a move out of InProgress, and each one is queued at high
                // priority while the size total grows by its length.
                _watcher.Created += (source, e) =>
                {
                    try
                    {
                        var file = new FileInfo(e.FullPath);
                        // Length can throw if the file is already gone; the catch keeps a single
                        // event failure from escaping the watcher callback.
                        _archiveAdministrator.UpdateSize(LogFileLocation.Logs, file.Length);
                        _realtimeQueueProcessor.Add(e.FullPath, ProcessingPriority.High);
                    }
                    catch (Exception ex)
                    {
                        _logContext.Log.Error($"LogManager : Error adding file created in the realtime queue {ex}.");
                    }
                };
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                _watcher?.Dispose();
                _logContext.Log.Error($"LogManager : Local log manager initialize error creating FileSystemWatcher {ex}.");
                // Rethrows after logging, so the manager is left without a watcher and the caller
                // has to treat initialization as failed.
                throw;
            }
            _logContext.Log.Information($"LogManager : Local log manager initialized at {utcNow.ToLocalTime()}.");
        }

        /// <summary>
        /// Main asynchronous background cycle, running until cancellation is requested.
        /// </summary>
        /// <param name="cancellationToken">Token used to stop the cycle.</param>
        /// <returns>
        /// Returns a Task that completes once the cycle has been cancelled.
        /// </returns>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // Each pass writes buffered messages, rebalances queues, feeds the historical backlog,
            // enforces the quota and then waits, in that order.
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Receive all messages on the bufferblock, initialized in Initialize.
                    // Write them to the in progress log file.
                    ProcessIncomingLogsBuffer(); // Can throw UnauthorizedAccessException, IOException
                    _realtimeQueueProcessor.CheckQueuesLoad();
                    _historicalQueueProcessor.ProcessChunk(_settings.RegistrySettings.LogProcessingChunk);
                    // The deletion chunk is five times the processing chunk.
                    await _archiveAdministrator.Verify(_settings.RegistrySettings.LogProcessingChunk * 5, this, cancellationToken);
                    GC.Collect();
                    await Task.Delay(TimeSpan.FromSeconds(_settings.RegistrySettings.MinimumSecondsInLogMessageFrame), cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // A cancellation raised during Delay lands here and the loop condition then
                    // ends the cycle; other errors are logged and the loop continues.
                    _logContext.Log.Information("LogManager : Cycle cancelled by cancellation token.");
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("LogManager : An unexpected error occurred : {0}", ex);
                }
            }
        }

        /// <summary>
        /// Gets the next log file to upload.
        /// </summary>
        /// <returns>The full file path or null if there is not a file to upload.</returns>
        public string GetUploadableLogFile()
        {
            // _logMessages is created only in Initialize, so its being null means Initialize has
            // not run yet.
            if (_logMessages == null)
            {
                throw new InvalidOperationException();
            }
            return _realtimeQueueProcessor.Get();
        }

        /// <summary>
        /// Sets the file result which was read from the queue
        /// </summary>
        /// <param name="logFile">File to log</param>
        /// <param name="result">File upload resule</param>
        public void SetFileUploadResult(string logFile, FileUploadResult result)
        {
            if (logFile == null)
            {
                throw new ArgumentNullException(nameof(logFile));
            }

            if (_logMessages == null)
            {
                throw new InvalidOperationException();
            }

            _realtimeQueueProcessor.SetUploadResult(logFile, result);
            if (result == FileUploadResult.Failed)
            {
                _logContext.Log.Warning("LogManager : A log file failed to upload, retrying. {0}", logFile);
            }

            if (result == FileUploadResult.Succeded)
            {
                // Only a successful upload archives the file; a FileNotFound result leaves it
                // where it is, and retries are queued in SetUploadResult.
                _historicalQueueProcessor.MoveFileToArchive(logFile);
            }
        }

        /// <summary>
        /// Add a log message to the memory buffer.
        /// </summary>
        /// <param name="logMessage">the message to add to the buffer.</param>
        public void WriteLogMessageToBuffer(string logMessage)
        {
            // Messages posted before Initialize are dropped silently.
            _logMessages?.Post(logMessage);
        }

        /// <summary>
        /// Sequentially writes the contents of the concurrentQueue to the local file
        /// </summary>
        internal void ProcessIncomingLogsBuffer()
        {
            try
            {
                IList<string> messageToHandle;
                // Receive ALL messages currently on the bufferblock
                // (bufferBlock is a Thread-Safe non-blocking queue)
                if (!_logMessages.TryReceiveAll(out messageToHandle))
                {
                    // There were no messages in the bufferblock.
                    return;
                }

                _logFileAccessor.WriteLogsToInProgressLogFile(messageToHandle);
            }
            catch (Exception e)
            {
                // Write failures are logged at Verbose level only and the received messages are
                // lost.
                _logContext.Log.Verbose($"LocalLogManager: Error writing logs {e}");
            }
        }

        /// <summary>
        /// Dispose local log manager resources.
        /// </summary>
        public void Dispose()
        {
            _watcher?.Dispose();
        }
    }
}

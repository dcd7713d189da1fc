using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core.Utilities;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>
    /// This class implements the IHistoricalQueueProcessor interface.
    /// </summary>
    public class HistoricalQueueProcessor : IHistoricalQueueProcessor
    {
        /// <summary>
        /// Logger settings object
        /// </summary>
        private readonly ILoggerSettings _settings;

        /// <summary>
        /// The log context.
        /// </summary>
        private readonly ILogContext _logContext;

        /// <summary>
        /// Archive Administrator object
        /// </summary>
        private readonly IArchiveAdministrator _archiveAdministrator;

        /// <summary>
        /// Realtime queue processor object
        /// </summary>
        private readonly IRealtimeQueueProcessor _realtimeQueueProcessor;

        /// <summary>
        /// Direcotyr enumerator to manage enumeration
        /// </summary>
        private IEnumerator<FileInfo> _enumerator;

        /// <summary>
        /// Direcotryinfo to manage enumeration
        /// </summary>
        private DirectoryInfo _directoryInfo;

        /// <summary>
        /// Timestamp to start processing
        /// </summary>
        private DateTime _realtimeStartingPoint;

        /// <summary>
        /// Contructor for this class.
        /// </summary>
        /// <param name="settings"> Logger settings object</param>
        /// <param name="logContext">The log context.</param>
        /// <param name="realtimeQueueProcessor">Realtime queue manager object</param>
        /// <param name="archiveAdministrator">Archive Administrator object</param>
        public HistoricalQueueProcessor(ILoggerSettings settings, ILogContext logContext, IRealtimeQueueProcessor realtimeQueueProcessor, IArchiveAdministrator archiveAdministrator)
        {
            _settings = settings;
            _logContext = logContext;
            _realtimeQueueProcessor = realtimeQueueProcessor;
            _archiveAdministrator = archiveAdministrator;
        }

        /// <summary>
        /// Initialize the class
        /// </summary>
        /// <param name="directoryInfo">Logs directory</param>
        /// <param name="realtimeStartingPoint">Creation timestamp to stop enumeration</param>
        public void Initialize(DirectoryInfo directoryInfo, DateTime realtimeStartingPoint)
        {
            _directoryInfo = directoryInfo;
            // The filter runs lazily, but _realtimeStartingPoint is still unset at this point, so
            // it compares against the field's default value.
            var files = directoryInfo
                .EnumerateFiles(LogFile.Pattern, SearchOption.TopDirectoryOnly)
                .Where(v => v.CreationTimeUtc < _realtimeStartingPoint)
                .OrderByDescending(v => v.CreationTimeUtc);
            _enumerator = files.GetEnumerator();
            // Files are ordered newest first, so historical uploads proceed from the most recent
            // backlog backwards.
            _realtimeStartingPoint = realtimeStartingPoint;
        }

        /// <summary>
        /// Processes tha amount of chunks provided 
        /// </summary>
        /// <param name="chunk"> Number of chunks to process</param>
        public void ProcessChunk(uint chunk)
        {
            // Do not go deeper till the realtime queue is dry.
            if (_realtimeQueueProcessor.QueueSize(ProcessingPriority.Low) > chunk)
            {
                // Backpressure: new historical files are queued only when at most one chunk of
                // low-priority work is still waiting.
                return;
            }

            // Management if initialize did not happen
            if (_enumerator == null)
            {
                return;
            }

            var moveNextOk = false;
            // Each pass queues at most chunk files; moveNextOk stays false when the enumerator
            // runs out, which triggers the rescan below.
            while (chunk-- > 0 && (moveNextOk = _enumerator.MoveNext()))
            {
                var file = _enumerator.Current;
                // Process items till real time starting point
                if (file.CreationTimeUtc < _realtimeStartingPoint)
                {
                    if (File.Exists(file.FullName))
                    {
                        // If file found pos it to realtime queue to sync with server.
                        _realtimeQueueProcessor.Add(file.FullName, ProcessingPriority.Low);
                    }
                    else
                    {
                        // If file not found, it might have been uploaded and archived by live process, lets realign with enumerator. :-!
                        moveNextOk = false;
                        // A missing file means the directory changed under the enumeration, so the
                        // walk restarts from a fresh listing instead of continuing with stale
                        // entries.
                        break;
                    }
                }
            }

            // If we not finished the enumerator, reinitialize the enumerator.
            if (!moveNextOk)
            {
                var files = _directoryInfo.GetFiles(LogFile.Pattern, SearchOption.TopDirectoryOnly)
                    .Where(v => v.CreationTimeUtc < _realtimeStartingPoint)
                    .OrderByDescending(v => v.CreationTimeUtc);
                // A null enumerator marks the backlog as finished, and later ProcessChunk calls
                // return early.
                _enumerator = files.Any() ? files.GetEnumerator() : null;
            }
        }

        /// <summary>
        /// Moves the processed file to Archive directory
        /// </summary>
        /// <param name="fileName"> Full file path to move</param>
        public bool MoveFileToArchive(string fileName)
        {
            try
            {
                var fileInfo = new FileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    return false;
                }

                // The file keeps its name in the archive, so an existing archived file with that
                // name makes MoveTo fail.
                var archiveFilename = Path.Combine(Directories.GetDirectoryInfo(LogFileLocation.Archive, _settings).FullName, fileInfo.Name);
                // Might happen to find a log file with same name in the Archive.
                try
                {
                    fileInfo.MoveTo(archiveFilename);
                    // Length is read after the move but holds the size cached before it, so both
                    // totals shift by the same number of bytes.
                    _archiveAdministrator.UpdateSize(LogFileLocation.Archive, fileInfo.Length);
                    _archiveAdministrator.UpdateSize(LogFileLocation.Logs, -fileInfo.Length);
                }
                catch (IOException) when (File.Exists(archiveFilename))
                {
                    // This is not an error.
                    var length = fileInfo.Length;
                    fileInfo.Delete();
                    _archiveAdministrator.UpdateSize(LogFileLocation.Logs, -length);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"LocalLogManager: Error moving file {fileName} to archive, message {ex}");
                return false;
            }
        }
    }
}

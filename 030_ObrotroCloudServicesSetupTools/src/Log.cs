/*
 * Buffers diagnostic messages and appends them to a timestamped file under the temp folder, also
 * echoing each one to a local trace. Write sends non-blank messages through a dataflow chain: a
 * transform block that rearms a one-shot timer, a batch block that groups up to 15 entries, and an
 * action block that writes and flushes each batch. The timer pushes out a partial batch 500 ms
 * after the last entry, so a lull never leaves entries waiting for a full batch. Dispose completes
 * the blocks in pipeline order and waits on each before releasing the timer and writer, so queued
 * entries reach the file first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Obrotro.CloudServices.SetupTools.Common;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Represents diagnostic logs.
    /// </summary>
    public sealed class Log : IDisposable
    {
        /// <summary>
        /// A batch goes to the file as soon as 15 entries are buffered; smaller batches go only
        /// when the timer triggers or when the batch block completes.
        /// </summary>
        private const int BatchSize = 15;
        /// <summary>
        /// Used as a one-shot due time with no period, measured from the latest entry.
        /// </summary>
        private static readonly TimeSpan BatchTimeout = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Holds a {0} placeholder for the child name; with prefix "setup", GetChildLogPath("msi")
        /// yields "setup_&lt;time&gt;_msi.log" in the same folder.
        /// </summary>
        private readonly string _childLogFilePathFormat;
        private readonly StreamWriter _streamWriter;
        private readonly Timer _triggerTimer;
        private readonly TransformBlock<LogEntry, LogEntry> _triggerBlock;
        private readonly BatchBlock<LogEntry> _batchBlock;
        private readonly ActionBlock<LogEntry[]> _processBlock;
        private bool _disposed;

        /// <summary>
        /// {0} is the entry type and {1} the message; information lines omit the type.
        /// </summary>
        private static readonly IDictionary<LogEntryType, string> TraceEntryFormatMap = new Dictionary<LogEntryType, string>
        {
            { LogEntryType.Information, "{1}" },
            { LogEntryType.Warning, "{0} - {1}" },
            { LogEntryType.Error, "{0} - {1}" }
        };

        /// <summary>
        /// {0} is the millisecond timestamp, {1} the type and {2} the message, so a warning "disk
        /// low" becomes "&lt;time&gt;: Warning - disk low".
        /// </summary>
        private static readonly IDictionary<LogEntryType, string> FileEntryFormatMap = new Dictionary<LogEntryType, string>
        {
            { LogEntryType.Information, "{0}: {2}" },
            { LogEntryType.Warning, "{0}: {1} - {2}" },
            { LogEntryType.Error, "{0}: {1} - {2}" }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="Log"/> class.
        /// </summary>
        /// <remarks>
        /// <paramref name="basePath"/> is appended to the ObrotroLogs folder under the local Temp folder,
        /// which usually is the application name.
        /// <paramref name="prefix"/> is a prefix for the log file name.
        /// </remarks>
        /// <param name="basePath">The file path used to store the the diagnostic log file. It must not be an absolute path or null.</param>
        /// <param name="prefix">The prefix for the diagnostic log file name.</param>
        public Log(string basePath, string prefix)
        {
            // On any failure, Dispose releases whatever was already created and the exception is
            // rethrown; Dispose null-checks each field because later ones may still be unassigned.
            try
            {
                // An absolute basePath would make Path.Combine discard the temp segments, which is
                // why the parameter must be relative.
                var logBasePath = Path.Combine(Path.GetTempPath(), "ObrotroLogs", basePath);
                var time = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                var fileBaseName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", prefix, time);
                LogFilePath = Path.Combine(logBasePath, string.Format(CultureInfo.InvariantCulture, "{0}.log", fileBaseName));
                _childLogFilePathFormat = Path.Combine(logBasePath, fileBaseName + "_{0}.log");

                LocalTrace.WriteLine("Log file: {0}", LogFilePath);
                Directory.CreateDirectory(logBasePath);

                // Append mode means an existing file with the same name is extended rather than
                // overwritten.
                _streamWriter = new StreamWriter(LogFilePath, true);
                // Created with no due time, so it stays idle until the first entry arms it.
                _triggerTimer = new Timer(OnTriggerTimer);
                // Passes entries through unchanged; its only job is to rearm the timer for each
                // entry.
                _triggerBlock = new TransformBlock<LogEntry, LogEntry>(new Func<LogEntry, LogEntry>(RestartTriggerTimer));
                _batchBlock = new BatchBlock<LogEntry>(BatchSize);
                _processBlock = new ActionBlock<LogEntry[]>(new Func<LogEntry[], Task>(ProcessBatchAsync));

                // Links are made without completion propagation, so Dispose has to complete each
                // block itself, in order.
                _triggerBlock.LinkTo(_batchBlock);
                _batchBlock.LinkTo(_processBlock);
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Log"/> class.
        /// </summary>
        ~Log()
        {
            // Passing false only sets the flag, leaving the blocks, timer and writer untouched on
            // the finalizer thread.
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by a <see cref="Log"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets logFilePath of <see cref="Log.Write"/>.
        /// </summary>
        public string LogFilePath { get; private set; }

        /// <summary>
        /// Gets a child log name using current log as prefix.
        /// </summary>
        /// <param name="name">The child log name.</param>
        /// <returns>A child log name.</returns>
        public string GetChildLogPath(string name)
        {
            // Only formats a path; no file is created here.
            CheckDisposed();
            return string.Format(CultureInfo.InvariantCulture, _childLogFilePathFormat, name);
        }

        /// <summary>
        /// Writes an entry to the diagnostic log.
        /// </summary>
        /// <param name="entryType">The log entry type.</param>
        /// <param name="message">The log entry text.</param>
        public void Write(LogEntryType entryType, string message)
        {
            CheckDisposed();
            WriteCore(entryType, message);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Can't throw any exception instance.")]
        private void Dispose(bool disposing)
        {
            // Repeated calls return immediately.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                try
                {
                    // Waiting on each block before completing the next lets buffered entries move
                    // to the batch block, its final partial batch reach the action block, and
                    // those writes finish before the writer is closed.
                    if (_triggerBlock != null)
                    {
                        _triggerBlock.Complete();
                        _triggerBlock.Completion.Wait();
                    }

                    if (_batchBlock != null)
                    {
                        _batchBlock.Complete();
                        _batchBlock.Completion.Wait();
                    }

                    if (_processBlock != null)
                    {
                        _processBlock.Complete();
                        _processBlock.Completion.Wait();
                    }
                }
                catch (Exception e)
                {
                    // Draining failures are traced and swallowed so the timer and writer below are
                    // still released.
                    LocalTrace.WriteLine(e);
                }

                try
                {
                    _triggerTimer?.Dispose();
                    _streamWriter?.Dispose();
                }
                catch (Exception e)
                {
                    LocalTrace.WriteLine(e);
                }
            }
        }

        private void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        private void WriteCore(LogEntryType entryType, string message)
        {
            // Null, empty or whitespace-only messages are dropped: neither traced nor written.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            // An entry type missing from the map throws KeyNotFoundException here, before anything
            // is posted.
            LocalTrace.WriteLine(TraceEntryFormatMap[entryType], entryType, message);
            _triggerBlock.Post(new LogEntry(entryType, message));
        }

        private async Task ProcessEntriesAsync(IEnumerable<LogEntry> entries)
        {
            try
            {
                // The projection is lazy, so formatting runs during the loop below and its
                // exceptions also land in the catch.
                var lineToAdd = entries.Select(entry =>
                    string.Format(CultureInfo.InvariantCulture, FileEntryFormatMap[entry.EntryType], entry.Time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), entry.EntryType, entry.Message));

                foreach (var line in lineToAdd)
                {
                    await _streamWriter.WriteLineAsync(line).ConfigureAwait(false);
                }

                // One flush per batch rather than per line.
                await _streamWriter.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Swallowing keeps the action block from faulting, so later batches are still
                // processed.
                LocalTrace.WriteLine(e);
            }
        }

        private void OnTriggerTimer(object state)
        {
            // Emits whatever is buffered, even fewer than 15 entries.
            _batchBlock.TriggerBatch();
        }

        private LogEntry RestartTriggerTimer(LogEntry item)
        {
            try
            {
                // A period of -1 makes the timer one-shot, and each call pushes the deadline back;
                // entries at 0 ms and 300 ms trigger a batch at 800 ms.
                _triggerTimer.Change((long)BatchTimeout.TotalMilliseconds, -1L);
            }
            catch (ObjectDisposedException)
            {
            }

            // Returned unchanged so the entry continues to the batch block.
            return item;
        }

        private Task ProcessBatchAsync(LogEntry[] items)
        {
            return ProcessEntriesAsync(items);
        }

        private sealed class LogEntry
        {
            public LogEntry(LogEntryType entryType, string message)
            {
                // Timestamp is local time taken when Write posts the entry, not when it is
                // written.
                Time = DateTime.Now;
                EntryType = entryType;
                Message = message;
            }

            public DateTime Time { get; private set; }

            public LogEntryType EntryType { get; private set; }

            public string Message { get; private set; }
        }
    }
}

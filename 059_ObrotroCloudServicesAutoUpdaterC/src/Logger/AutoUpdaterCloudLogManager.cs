/*
 * Turns a local log file into numbered, formatted entries, compresses the text with GZip into one
 * Service Bus message and sends it. UploadAsync drives the work by wrapping UploadAvailableLogFile
 * in an exponential transient retry, inside an outer loop bounded by the same registry retry
 * limit. UploadAvailableLogFile builds the sender through MessageSenderFactory on first need and
 * keeps it in _messageSender for later calls, then formats with GetFormattedFileContent and
 * compresses with GetGZipStreamFromContent. GetGZipStreamFromLogFile compresses the raw file bytes
 * instead; the upload path in this class does not call it.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Utilities;
using Obrotro.CloudServices.AgentLogger.Common;
using Obrotro.CloudServices.AgentLogger.Common.Plugin;
using Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;
using Obrotro.CloudServices.AgentLogger.Common.Retry;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

using Azure.Messaging.ServiceBus;

using Obrotro.CloudServices.Agent.Retry;

using Exception = System.Exception;

namespace Obrotro.CloudServices.AutoUpdater.Core.Logger
{
    /// <summary>
    ///     This class is responsible for:
    ///     Uploading / queuing files to the cloud (ServiceBus etc)
    ///     Formatting files for cloud upload
    /// </summary>
    public class AutoUpdaterCloudLogManager
    {
        /// <summary>
        /// Bounds for the exponential retry policy built in UploadAsync; one is in minutes and the
        /// other in seconds, so each is converted with the matching TimeSpan factory there.
        /// </summary>
        public const int LoggingServiceBusMaxRetryIntervalMinutes = 5;
        public const int LoggingServiceBusMinRetryIntervalSeconds = 10;

        private readonly ILogContext _logContext;
        /// <summary>
        /// Supplies AutoUpdaterLoggerRetryLimit, which is read both as the outer loop bound and as
        /// the inner policy's retry count.
        /// </summary>
        private readonly ISettings _registrySettings;
        /// <summary>
        /// Passed to MessageSenderFactory and to both formatters; for installation logs it is cast
        /// to ILoggingSettings, so the instance given must implement that interface too or
        /// formatting throws InvalidCastException.
        /// </summary>
        private readonly ILoggerSettings _settings;


        // Lazy instantiate to allow for re-attempts
        private IMessageSender _messageSender;

        /// <summary>
        /// messageSender may be left null; a sender is then created on the first upload and reused
        /// after that.
        /// </summary>
        public AutoUpdaterCloudLogManager(ILoggerSettings settings, ILogContext logContext, ISettings registrySettings, IMessageSender messageSender = null)
        {
            _logContext = logContext;
            _settings = settings;
            _registrySettings = registrySettings;
            _messageSender = messageSender;
        }

        /// <summary>
        /// Returns true as soon as one outer attempt completes without an exception, and false once
        /// every outer attempt has failed, including attempts that ended in cancellation. Example:
        /// with a limit of 3, the loop makes at most three passes, and each pass runs the inner
        /// policy with a count of 3.
        /// </summary>
        public async Task<bool> UploadAsync(string logFile, AutoUpdaterLoggerLogType logType, CancellationToken cancellationToken)
        {
            // Starts at 0 with a strict less-than, so a limit of 3 gives three outer attempts and a
            // limit of 0 or less gives none.
            for(int retries = 0; retries < _registrySettings.AutoUpdaterLoggerRetryLimit; retries++)
            {
                try
                {
                    // The delegate runs UploadAvailableLogFile afresh on each inner retry, so
                    // sender creation is attempted again while _messageSender is still null.
                    await Transient.RunAsync(() => UploadAvailableLogFile(logFile, logType, cancellationToken), TransientErrorDetector.Default.Exponential(TimeSpan.FromSeconds(
                                                                                                                                                                                             LoggingServiceBusMinRetryIntervalSeconds),
                                                                                                                                                TimeSpan.FromMinutes(
                                                                                                                                                                     LoggingServiceBusMaxRetryIntervalMinutes),
                                                                                                                                                     _registrySettings.AutoUpdaterLoggerRetryLimit), cancellationToken)
                                .ConfigureAwait(false);
                    return true;
                }
                catch(OperationCanceledException)
                {
                    // After logging, the loop moves to its next attempt and rechecks the limit; it
                    // does not return early.
                    _logContext.Log.Information("AutoUpdaterCloudLogManager : Cancelled by cancellation token.");
                }
                catch(Exception ex)
                {
                    _logContext.Log.Error($"AutoUpdaterCloudLogManager : Error while sending information to the service bus {ex}");
                }
            }

            return false;
        }

        /// <summary>
        /// Throws when no sender can be built, so the caller reports the upload as failed. Returns
        /// without sending, and without error, when logFile is null; the caller then still reports
        /// success.
        /// </summary>
        private async Task UploadAvailableLogFile(string logFile, AutoUpdaterLoggerLogType logType, CancellationToken cancellationToken)
        {
            // The null-coalescing keeps a sender once one exists; a null result from the factory
            // (blank queue details or a failed build) leaves the field null, so the next call
            // tries to create one again.
            _messageSender = _messageSender ?? await MessageSenderFactory.CreateAsync(_settings, _logContext, cancellationToken).ConfigureAwait(false);
            if(_messageSender == null)
            {
                // The exception reaches the retry policy and then the catch in UploadAsync, which
                // logs it and counts the attempt as failed.
                throw new InvalidOperationException("CloudLogManager : No message sender could be created for the log queue.");
            }

            try
            {
                if(logFile == null)
                {
                    return;
                }

                // Reads and formats the entire file into a single string before anything is
                // compressed.
                string fileContents = GetFormattedFileContent(logFile, logType);

                ServiceBusMessage zippedContent = await GetGZipStreamFromContent(fileContents, cancellationToken);
                if(zippedContent == null)
                {
                    _logContext.Log.Verbose("CloudLogManager : Unable to create zipped log file for upload.");
                    return;
                }

                // Sends one message that holds the compressed text of the whole file.
                await _messageSender.SendAsync(zippedContent).ConfigureAwait(false);
            }
            catch(FileNotFoundException ex)
            {
                _logContext.Log.Error($"CloudLogManager : File not found while sending information to the service bus {ex}");
                // Both catch blocks only log and rethrow, so the retry policy and UploadAsync
                // still see the failure; the file-not-found case differs only in its log text.
                throw;
            }
            catch(Exception ex)
            {
                _logContext.Log.Error($"CloudLogManager : Error while sending information to the service bus {ex}");
                throw;
            }
        }

        /// <summary>
        /// Chooses a formatter by log type, with any unknown type falling back to the same
        /// formatter as AutoUpdater. Splits the file on that formatter's LogEndTag and formats each
        /// chunk with the same timestamp, the bare file name and a running number. Example: a file
        /// that splits into three chunks gives entries numbered 1, 2 and 3, each followed by a
        /// newline.
        /// </summary>
        private string GetFormattedFileContent(string logFile, AutoUpdaterLoggerLogType logType)
        {
            _logContext.Log.Information("CloudLogManager : Formatting file content before uploading");
            IPluginLogFormatter formatter;
            switch (logType)
            {
                case AutoUpdaterLoggerLogType.AutoUpdater:
                    formatter = new CdfPluginLogFormatter(_settings);
                    break;

                case AutoUpdaterLoggerLogType.Installation:
                    formatter = new InstallPluginLogFormatter((ILoggingSettings)_settings);
                    break;

                default:
                    formatter = new CdfPluginLogFormatter(_settings);
                    break;
            }
            FileNameInfoExtractor extractor = new FileNameInfoExtractor();
            extractor.ProcessFile(logFile);
            // The date comes from the file name as parsed by the extractor, not from file system
            // timestamps.
            DateTime Date = FileNameInfoExtractor.ConvertToDateTime(extractor.Date);

            StringBuilder sb = new StringBuilder();

            // DateTime.MinValue means no date was recovered from the name, so the local current
            // time is used instead.
            if (Date == DateTime.MinValue)
                Date = DateTime.Now;

            // ReadNext returns null at the end of the file, which ends the loop; the using block
            // releases the splitter afterwards.
            using (StreamSplitter spliter = new StreamSplitter(logFile, formatter.LogEndTag))
            {
                string content;
                // Numbering starts at 1 and goes up by one per chunk.
                ulong logNo = 1;
                while((content = spliter.ReadNext()) != null)
                {
                    //for the use of setting SequenceNumber and ChunkNumber
                    string formattedContent = formatter.FormatLog(content, Date.ToString("O", CultureInfo.InvariantCulture), Path.GetFileName(logFile), logNo);
                    sb.Append(formattedContent + Environment.NewLine);
                    ++logNo;
                }
            }

            return sb.ToString();
        }
        

        /// <summary>
        ///     Gets the content of the gzip stream from log file.
        /// </summary>
        /// <param name="logFile">The log file content.</param>
        /// <param name="cancellationToken">The cancellation Token.</param>
        /// <returns>The Gzipped content.</returns>
        public async Task<ServiceBusMessage> GetGZipStreamFromLogFile(string logFile, CancellationToken cancellationToken)
        {
            // A null path throws ArgumentNullException at once; errors from opening or reading the
            // file propagate to the caller.
            if(logFile == null)
            {
                throw new ArgumentNullException(nameof(logFile));
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (FileStream logStream = File.OpenRead(logFile))
                {
                    // leaveOpen is true so memoryStream stays usable after the GZip stream closes.
                    // Closing writes the final compressed block, which is why the bytes are copied
                    // out only after Close.
                    using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                    {
                        // The buffer is sized to the full file length, so the whole file is held
                        // in memory before compression.
                        byte[] content = new byte[logStream.Length];
                        await logStream.ReadAsync(content, 0, (int)logStream.Length, cancellationToken);
                        await gZipStream.WriteAsync(content, 0, (int)logStream.Length, cancellationToken);
                        await gZipStream.FlushAsync(cancellationToken);
                        gZipStream.Close();
                        memoryStream.Position = 0;
                        return new ServiceBusMessage(memoryStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Encodes the text as ASCII and compresses it with the same close-then-copy order as
        /// GetGZipStreamFromLogFile. A null fileContent makes Encoding.GetBytes throw
        /// ArgumentNullException, while an empty string yields a valid GZip message with no data.
        /// </summary>
        public async Task<ServiceBusMessage> GetGZipStreamFromContent(string fileContent, CancellationToken cancellationToken)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                {
                    byte[] content = Encoding.ASCII.GetBytes(fileContent);
                    await gZipStream.WriteAsync(content, 0, content.Length, cancellationToken).ConfigureAwait(false);
                    await gZipStream.FlushAsync(cancellationToken).ConfigureAwait(false);
                    gZipStream.Close();
                    memoryStream.Position = 0;
                    return new ServiceBusMessage(memoryStream.ToArray());
                }
            }
        }
    }
}

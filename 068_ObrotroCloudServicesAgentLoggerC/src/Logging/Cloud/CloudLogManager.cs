/*
 * Sends finished local log files to a Service Bus queue. StartAsync runs two loops on one token:
 * MessageSenderProvider keeps a sender open from the settings, and PeriodicalUploadAsync takes one
 * uploadable file per round, gzips it into a message and sends it. Each outcome goes back through
 * SetFileUploadResult, so the local manager decides which file is offered next. Transient failures
 * are retried with backoff, and other errors are logged until the next round.
 */
using Azure.Messaging.ServiceBus;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Retry;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core.Logging.Local;
using Polly;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Cloud
{
    /// <summary>
    ///     Log manager that periodically takes uploadable log files from the local log manager,
    ///     compresses them and sends them to the logging listener on the service bus, once a connection is available.
    /// </summary>
    internal class CloudLogManager : ICloudLogManager
    {
        /// <summary>
        /// Upper bound of the upload retry backoff, and also the provider's settings-polling
        /// interval while a connection is open.
        /// </summary>
        public const int LoggingServiceBusMaxRetryIntervalMinutes = 5;
        public const int LoggingServiceBusMinRetryIntervalSeconds = 10;
        private readonly ILocalLogManager _localLogManager;
        private readonly ILogContext _logContext;
        private readonly MessageSenderProvider _messageSenderProvider;
        private readonly ILoggerSettings _settings;

        public CloudLogManager(ILoggerSettings settings, ILogContext logContext, ILocalLogManager localLogManager)
        {
            _localLogManager = localLogManager;
            _logContext = logContext;
            _settings = settings;

            // While the sender is Open the provider rereads the connection settings every 5
            // minutes; otherwise it retries every minute.
            _messageSenderProvider = new MessageSenderProvider(
                settings,
                logContext,
                TimeSpan.FromMinutes(LoggingServiceBusMaxRetryIntervalMinutes));
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // Completes only when both loops have ended, which normally happens when the token is
            // cancelled.
            return Task.WhenAll(
                _messageSenderProvider.StartAsync(cancellationToken),
                PeriodicalUploadAsync(cancellationToken));
        }

        private async Task PeriodicalUploadAsync(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // Built fresh each round with a 10-second minimum and 5-minute maximum;
                        // the retry attempt number passed to GetDelay picks the wait.
                        var exponentialBackoffDelay = new ExponentialBackoffDelay(
                            TimeSpan.FromSeconds(LoggingServiceBusMinRetryIntervalSeconds),
                            TimeSpan.FromMinutes(LoggingServiceBusMaxRetryIntervalMinutes));

                        // Only exceptions the transient detector accepts are retried, without
                        // limit, and each retry asks for an uploadable file again; other
                        // exceptions leave the policy and are logged below.
                        await Policy
                              .Handle<Exception>(e => TransientErrorDetector.Default.IsTransient(e))
                              .WaitAndRetryForeverAsync(
                                  retryAttempt => exponentialBackoffDelay.GetDelay(retryAttempt),
                                  (exception, timeSpan) =>
                                  {
                                      _logContext.Log.Error(
                                          $"Retry executing UploadAvailableLogFile timeSpan={timeSpan} " +
                                          $"message={exception.GetBaseException().Message}");
                                  })
                              .ExecuteAsync(UploadAvailableLogFile, cancellationToken)
                              .ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation must reach the outer handler to end the loop; the general
                        // catch below would otherwise swallow it and keep looping.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        _logContext.Log.Error(
                            $"CloudLogManager : Error while sending information to the service bus {ex}");
                    }

                    // Pause between rounds; cancelling the token here throws and ends the loop
                    // through the outer catch.
                    await Task.Delay(
                        TimeSpan.FromSeconds(_settings.RegistrySettings.CloudManagerLoopWaitInSeconds),
                        cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                _logContext.Log.Information("CloudLogManager : Cancelled by cancellation token.");
            }
            catch (Exception ex)
            {
                _logContext.Log.Error(
                    $"CloudLogManager : Error while sending information to the service bus {ex}");
            }
        }

        private async Task UploadAvailableLogFile(CancellationToken cancellationToken)
        {
            // Checking the sender first means no file is taken while no connection is Open;
            // returning normally ends the round without a retry.
            var messageSender = _messageSenderProvider.Get();
            if (messageSender == null)
            {
                return;
            }

            // Null when nothing is ready to upload, and the round then ends quietly.
            var logFile = _localLogManager.GetUploadableLogFile();
            try
            {
                if (logFile == null)
                {
                    return;
                }

                var serviceBusMessage = await GetGZipStreamFromLogFile(logFile, cancellationToken).ConfigureAwait(false);
                if (serviceBusMessage == null)
                {
                    _logContext.Log.Verbose("CloudLogManager : Unable to create zipped log file for upload.");
                    return;
                }

                await messageSender.SendMessageAsync(serviceBusMessage).ConfigureAwait(false);

                // Marked succeeded only after SendMessageAsync completes; a send exception goes to
                // the Failed branch instead.
                _localLogManager.SetFileUploadResult(logFile, FileUploadResult.Succeded);
            }
            catch (FileNotFoundException ex)
            {
                _logContext.Log.Error(
                    $"CloudLogManager : File not found while sending information to the service bus {ex}");
                // File.OpenRead throws this when the file is gone; this catch must stay ahead of
                // the general one to record FileNotFound.
                _localLogManager.SetFileUploadResult(logFile, FileUploadResult.FileNotFound);
                throw;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error(
                    $"CloudLogManager : Error while sending information to the service bus {ex}");
                // Any other failure, including a failed send, is recorded as Failed before
                // rethrowing to the retry policy.
                _localLogManager.SetFileUploadResult(logFile, FileUploadResult.Failed);
                throw;
            }
        }

        /// <summary>
        /// Reads the whole file into memory and gzips it into a memory stream, so each message
        /// carries exactly one compressed file.
        /// </summary>
        internal async Task<ServiceBusMessage> GetGZipStreamFromLogFile(string logFile, CancellationToken cancellationToken)
        {
            if (logFile == null)
            {
                throw new ArgumentNullException(nameof(logFile));
            }

            using (var memoryStream = new MemoryStream())
            using (var logStream = File.OpenRead(logFile))
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                var bytes = new byte[logStream.Length];
                await logStream.ReadAsync(bytes, 0, (int)logStream.Length, cancellationToken);
                await gZipStream.WriteAsync(bytes, 0, (int)logStream.Length, cancellationToken);
                await gZipStream.FlushAsync(cancellationToken);
                // Closing writes the final compressed block and gzip footer into memoryStream;
                // leaveOpen true keeps memoryStream readable for ToArray afterwards.
                gZipStream.Close();
                memoryStream.Position = 0;

                return new ServiceBusMessage(new ReadOnlyMemory<byte>(memoryStream.ToArray()));
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.IdentityManagement.Logging.Diagnostics;
using Microsoft.WindowsAzure.Storage.Queue;

namespace Obrotro.IdentityManagement.Logging.QueueManagement
{
    /// <summary>
    /// Queue Manager controls adding and uploading queue messages.
    /// </summary>
    public sealed class QueueManager : Disposable, IQueueManager
    {
        /// <summary>
        /// Create a new instance of the QueueManager
        /// </summary>
        /// <param name="connectionString">The Azure Queue Storage connection string</param>
        /// <param name="queueName">The Azure Queue Storage queue name</param>
        /// <param name="sumoLogicLoggingServiceUri">The uri of the logging service</param>
        /// <param name="splunkLoggingServiceUri">The uri of the splunk logging service.</param>
        /// <param name="splunkLoggingServiceToken">The token for the splunk logging service</param>
        public QueueManager(string connectionString, string queueName, string sumoLogicLoggingServiceUri, string splunkLoggingServiceUri, string splunkLoggingServiceToken)
            : this(new Queue(connectionString, queueName), new LoggingServiceClient(sumoLogicLoggingServiceUri, splunkLoggingServiceUri, splunkLoggingServiceToken, new RetrySettings()), DefaultRetryInterval, UploadInitialDelay, UploadIntervalMinimum, UploadIntervalSpread)
        {
        }

        /// <summary>
        /// Timings are injected so tests can shrink the delays; the public constructor passes the
        /// static defaults below.
        /// </summary>
        internal QueueManager(IQueue queue, ILoggingServiceClient loggingServiceClient, TimeSpan retryInterval, TimeSpan uploadInitialDelay, TimeSpan uploadIntervalMinimum, TimeSpan uploadIntervalSpread)
        {
            if (queue == null)
            {
                throw new ArgumentNullException(nameof(queue));
            }

            if (loggingServiceClient == null)
            {
                throw new ArgumentNullException(nameof(loggingServiceClient));
            }

            _queue = queue;
            _loggingServiceClient = loggingServiceClient;
            _retryInterval = retryInterval;
            _uploadInitialDelay = uploadInitialDelay;
            _uploadIntervalMinimum = uploadIntervalMinimum;
            _uploadIntervalSpread = uploadIntervalSpread;
        }

        /// <summary>
        /// The number of lines that were successfully uploaded.
        /// </summary>
        public int SuccessCount
        {
            get { return _successCount; }
        }

        /// <summary>
        /// The number of lines that failed to be uploaded.
        /// </summary>
        public int FailureCount
        {
            get { return _failureCount; }
        }

        /// <summary>
        /// The number of retries of addting a message to the queue.
        /// </summary>
        public int RetryCount
        {
            get { return _retryCount; }
        }

        /// <summary>
        /// Adds content to the queue.
        /// </summary>
        /// <param name="linesLength">The length of lines</param>
        /// <param name="content">The json string.</param>
        public async Task AddContentAsync(int linesLength, string content)
        {
            CheckDisposed();

            // Retry the addition in case of failure. This is best effort since past a certain number of tries, we'll give up.
            int attempts = 0;
            bool success = false;

            // At most RetryAttempts (5) adds are tried; with the 1 second default interval a
            // failing add costs about 5 seconds before giving up.
            while (attempts < RetryAttempts && !success)
            {
                try
                {
                    // A fresh message is built on each attempt so no state from a failed add
                    // carries over.
                    var message = new CloudQueueMessage(content);

                    await _queue.AddMessageAsync(message).ConfigureAwait(false);
                    success = true;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }

                if (success)
                {
                    break;
                }

                // RetryCount grows by the line count, not by one, on each failed attempt; five
                // failures of a 20-line add add 100.
                Interlocked.Add(ref _retryCount, linesLength);
                // The delay also follows the last failed attempt, before the loop exits.
                await Task.Delay(_retryInterval).ConfigureAwait(false);
                attempts++;
            }

            // The whole batch counts as one success or one failure, weighted by linesLength.
            UpdateCount(linesLength, success);
        }

        /// <summary>
        /// Uploads from the queue periodically and marks the message successfully uploaded.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token to use to cancel the upload.</param>
        /// <returns>A task that uploads messages from the queue periodically.</returns>
        public async Task UploadAsync(CancellationToken cancellationToken)
        {
            CheckDisposed();

            try
            {
                // Cancellation during any delay throws OperationCanceledException, which the outer
                // catch turns into a normal return.
                await Task.Delay(_uploadInitialDelay, cancellationToken).ConfigureAwait(false);

                while (!cancellationToken.IsCancellationRequested)
                {
                    CloudQueueMessage message = null;

                    try
                    {
                        // One message per pass keeps each message's visibility window to a single
                        // upload.
                        var messages = await _queue.GetMessagesAsync(1, cancellationToken).ConfigureAwait(false);
                        message = messages.FirstOrDefault();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                    }

                    // If no data to upload or there is a problem getting or deleting a message, add a delay and retry in that order.
                    if (message == null)
                    {
                        // Idle wait is the minimum plus a random part below the spread; with
                        // defaults it falls between 15 and 25 seconds. The spread must fit in an
                        // int of milliseconds. Random is not thread-safe, so concurrent upload
                        // loops sharing it can corrupt its state.
                        await Task.Delay(TimeSpan.FromMilliseconds(_uploadIntervalMinimum.TotalMilliseconds + Randomizer.Next((int)_uploadIntervalSpread.TotalMilliseconds)), cancellationToken).ConfigureAwait(false);
                        continue;
                    }

                    // Upload from the queue. If success, delete the message. Any failure will keep it in the queue and retry later.
                    bool success = await _loggingServiceClient.SendAsync(message.AsString, cancellationToken).ConfigureAwait(false);
                    if (success)
                    {
                        // A failed delete is only traced, so the message can reappear and be sent
                        // again; delivery is at least once.
                        await DeleteMessageAsync(message, cancellationToken).ConfigureAwait(false);
                    }

                    // Uploads count one per message, while adds count lines, so the two counters
                    // mix units.
                    UpdateCount(1, success);

                    // Cleared so the next pass starts with no message.
                    message = null;
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Dispose the QueueManager
        /// </summary>
        /// <param name="disposing">true if disposing</param>
        protected override void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                (_loggingServiceClient as IDisposable)?.Dispose();
            }
        }

        private void UpdateCount(int linesLength, bool success)
        {
            if (success)
            {
                Interlocked.Add(ref _successCount, linesLength);
            }
            else
            {
                Interlocked.Add(ref _failureCount, linesLength);
            }
        }

        private async Task DeleteMessageAsync(CloudQueueMessage message, CancellationToken cancellationToken)
        {
            try
            {
                await _queue.DeleteMessageAsync(message, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private readonly IQueue _queue;
        private readonly ILoggingServiceClient _loggingServiceClient;

        private readonly TimeSpan _retryInterval;
        private readonly TimeSpan _uploadInitialDelay;
        private readonly TimeSpan _uploadIntervalMinimum;
        private readonly TimeSpan _uploadIntervalSpread;

        private int _successCount;
        private int _failureCount;
        private int _retryCount;

        private const int RetryAttempts = 5;
        private static readonly TimeSpan DefaultRetryInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan UploadInitialDelay = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan UploadIntervalMinimum = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan UploadIntervalSpread = TimeSpan.FromSeconds(10);
        private static readonly Random Randomizer = new Random();
    }
}

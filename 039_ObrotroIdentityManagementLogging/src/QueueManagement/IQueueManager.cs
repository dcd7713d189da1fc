using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Logging.QueueManagement
{
    /// <summary>
    /// Queue Manager controls adding and uploading queue messages.
    /// </summary>
    public interface IQueueManager
    {
        /// <summary>
        /// The number of lines that were successfully uploaded.
        /// </summary>
        int SuccessCount { get; }

        /// <summary>
        /// The number of lines that failed to be uploaded.
        /// </summary>
        int FailureCount { get; }

        /// <summary>
        /// The number of retries of addting a message to the queue.
        /// </summary>
        int RetryCount { get; }

        /// <summary>
        /// Adds content to the queue.
        /// </summary>
        /// <param name="linesLength">The length of lines</param>
        /// <param name="content">The json string.</param>
        Task AddContentAsync(int linesLength, string content);

        /// <summary>
        /// Uploads from the queue periodically and marks the message successfully uploaded.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token to use to cancel the upload.</param>
        /// <returns>A task that uploads messages from the queue periodically.</returns>
        Task UploadAsync(CancellationToken cancellationToken);
    }
}

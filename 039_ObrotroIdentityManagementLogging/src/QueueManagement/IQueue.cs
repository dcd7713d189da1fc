using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Queue;

namespace Obrotro.IdentityManagement.Logging.QueueManagement
{
    /// <summary>
    /// Wrapper over the CloudQueue. Wrapping is needed for unit testing.
    /// </summary>
    public interface IQueue
    {
        /// <summary>
        /// Adds a message to the back of the queue
        /// </summary>
        /// <param name="message">The cloud queue message</param>
        Task AddMessageAsync(CloudQueueMessage message);

        /// <summary>
        /// Gets a number of messages from the queue. A message is hidden from other operations for 30 seconds after this method is called.
        /// </summary>
        /// <param name="messageCount">The number of messages to get.</param>
        /// <param name="cancellationToken">The cancellationToken to use to cancel the operation</param>
        /// <returns>An async task with an enumerable of CloudQueueMessage</returns>
        Task<IEnumerable<CloudQueueMessage>> GetMessagesAsync(int messageCount, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes a message from the queue
        /// </summary>
        /// <param name="message">The cloud queue message</param>
        /// <param name="cancellationToken">The cancellationToken to use to cancel the operation</param>
        /// <returns>A task without result from deleting a message.</returns>
        Task DeleteMessageAsync(CloudQueueMessage message, CancellationToken cancellationToken);
    }
}

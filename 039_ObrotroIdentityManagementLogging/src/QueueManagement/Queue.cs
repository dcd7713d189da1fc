using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;

namespace Obrotro.IdentityManagement.Logging.QueueManagement
{
    /// <summary>
    /// Wrapper over the CloudQueue. Wrapping is needed for unit testing.
    /// </summary>
    public sealed class Queue : IQueue
    {
        /// <summary>
        /// Creates a new instance of Queue
        /// </summary>
        /// <param name="connectionString">The Azure Storage Connection String</param>
        /// <param name="queueName">The queue name</param>
        public Queue(string connectionString, string queueName)
        {
            // Whitespace-only values are rejected as well as null and empty, both with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            if (string.IsNullOrWhiteSpace(queueName))
            {
                throw new ArgumentNullException(nameof(queueName));
            }

            // Parse throws on a malformed connection string, so a bad setting fails here at
            // construction rather than on the first queue call.
            CloudQueueClient queueClient = CloudStorageAccount.Parse(connectionString).CreateCloudQueueClient();
            // Getting a reference makes no service call and does not create the queue; it must
            // already exist for later operations to succeed.
            _queue = queueClient.GetQueueReference(queueName);
        }

        /// <summary>
        /// Adds a message to the back of the queue
        /// </summary>
        public Task AddMessageAsync(CloudQueueMessage message)
        {
            return _queue.AddMessageAsync(message);
        }

        /// <summary>
        /// Gets a number of messages from the queue. A message is hidden from other operations for 30 seconds after this method is called.
        /// </summary>
        /// <returns>An async task with an enumerable of CloudQueueMessage</returns>
        public Task<IEnumerable<CloudQueueMessage>> GetMessagesAsync(int messageCount, CancellationToken cancellationToken)
        {
            // The nulls keep the service's default visibility timeout and request options; a
            // message not deleted in time becomes visible again and is redelivered.
            return _queue.GetMessagesAsync(messageCount, null, null, null, cancellationToken);
        }

        /// <summary>
        /// Deletes a message from the queue
        /// </summary>
        /// <param name="message">The cloud queue message</param>
        /// <param name="cancellationToken">The cancellationToken to use to cancel the operation</param>
        /// <returns>A task without result from deleting a message.</returns>
        public Task DeleteMessageAsync(CloudQueueMessage message, CancellationToken cancellationToken)
        {
            // Deletion needs the pop receipt from the latest get of this message; a stale receipt
            // makes the delete fail.
            return _queue.DeleteMessageAsync(message.Id, message.PopReceipt, null, null, cancellationToken);
        }

        private readonly CloudQueue _queue;
    }
}

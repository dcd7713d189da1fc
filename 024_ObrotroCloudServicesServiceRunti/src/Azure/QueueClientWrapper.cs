/*
 * Forwards sends and peeks to a Service Bus queue client, so callers can work through
 * IQueueClientWrapper. A non-null client is required at construction, and results come back
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class QueueClientWrapper : IQueueClientWrapper
    {
        private readonly QueueClient _queueClient;

        public QueueClientWrapper(QueueClient queueClient)
        {
            if (queueClient == null)
            {
                throw new ArgumentNullException(nameof(queueClient));
            }

            _queueClient = queueClient;
        }

        public Task SendAsync(BrokeredMessage message)
        {
            return _queueClient.SendAsync(message);
        }

        /// <summary>
        /// Peeked messages are raw BrokeredMessage objects, not IBrokeredMessageWrapper instances.
        /// </summary>
        public Task<IEnumerable<BrokeredMessage>> PeekBatchAsync(long fromSequenceNumber, int messageCount)
        {
            return _queueClient.PeekBatchAsync(fromSequenceNumber, messageCount);
        }
    }
}

/*
 * Queue client abstraction for sending messages and for peeking batches from a given sequence
 * number.
 */
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;
using System.Collections.Generic;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface IQueueClientWrapper
    {
        Task SendAsync(BrokeredMessage message);

        Task<IEnumerable<BrokeredMessage>> PeekBatchAsync(long fromSequenceNumber, int messageCount);
    }
}

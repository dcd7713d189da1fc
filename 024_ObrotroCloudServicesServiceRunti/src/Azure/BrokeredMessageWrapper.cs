/*
 * Adapts a Service Bus BrokeredMessage to IBrokeredMessageWrapper, forwarding abandon, complete,
 * body reads and cloning straight to the one held message.
 */
using Microsoft.ServiceBus.Messaging;
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    /// <summary>
    /// Wraps the BrokeredMessage class to allow for unit testability
    /// </summary>
    public sealed class BrokeredMessageWrapper : IBrokeredMessageWrapper
    {
        private readonly BrokeredMessage _brokeredMessage;

        /// <summary>
        /// Returns a new BrokeredMessageWrapper wrapping the brokeredMessage
        /// </summary>
        /// <param name="brokeredMessage">BrokeredMessage to wrap</param>
        public BrokeredMessageWrapper(BrokeredMessage brokeredMessage)
        {
            // Null is rejected here, so the other members can call the held message without
            // checking it.
            _brokeredMessage = brokeredMessage ?? throw new ArgumentNullException(nameof(brokeredMessage));
        }

        public void Abandon()
        {
            _brokeredMessage.Abandon();
        }

        public  Task AbandonAsync()
        {
            // The library task is returned as is, not awaited, so its exceptions surface to
            // whoever awaits it.
            return _brokeredMessage.AbandonAsync();
        }

        public IBrokeredMessageWrapper Clone()
        {
            // The copy is wrapped again so callers keep working through the interface.
            return new BrokeredMessageWrapper(_brokeredMessage.Clone());
        }

        public void Complete()
        {
            _brokeredMessage.Complete();
        }

        public Task CompleteAsync()
        {
            return _brokeredMessage.CompleteAsync();
        }

        public T GetBody<T>()
        {
            return _brokeredMessage.GetBody<T>();
        }

    }
}

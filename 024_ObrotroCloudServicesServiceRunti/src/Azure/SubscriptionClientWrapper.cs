/*
 * Adapts a Service Bus subscription client so each message handed to callers is an
 * IBrokeredMessageWrapper. Every receive awaits the client with ConfigureAwait(false), so the
 * continuation does not return to the caller's synchronization context. Results are then wrapped,
 * and null is kept as null rather than wrapped.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ServiceBus.Messaging;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public sealed class SubscriptionClientWrapper : ISubscriptionClientWrapper
    {
        private readonly SubscriptionClient _subscriptionClient;

        public SubscriptionClientWrapper(SubscriptionClient subscriptionClient)
        {
            if (subscriptionClient == null)
            {
                throw new ArgumentNullException(nameof(subscriptionClient));
            }

            _subscriptionClient = subscriptionClient;
        }

        public async Task<IBrokeredMessageWrapper> ReceiveAsync(TimeSpan serverWaitTime)
        {
            var brokeredMessageWrapper = await _subscriptionClient.ReceiveAsync(serverWaitTime).ConfigureAwait(false);
            // The client yields null when no message arrives within serverWaitTime; that null is
            // passed through unwrapped.
            return brokeredMessageWrapper == null ? null : new BrokeredMessageWrapper(brokeredMessageWrapper);
        }

        public async Task<IEnumerable<IBrokeredMessageWrapper>> ReceiveBatchAsync(int messageCount)
        {
            var brokeredMessages = await _subscriptionClient.ReceiveBatchAsync(messageCount).ConfigureAwait(false);
            // A null batch stays null and null entries are dropped. Wrapping is deferred, so each
            // enumeration of the result creates new wrapper objects.
            return brokeredMessages?.Where(m => m != null).Select(m => new BrokeredMessageWrapper(m));
        }

        public async Task<IEnumerable<IBrokeredMessageWrapper>> ReceiveBatchAsync(int messageCount, TimeSpan serverWaitTime)
        {
            var brokeredMessages = await _subscriptionClient.ReceiveBatchAsync(messageCount, serverWaitTime).ConfigureAwait(false);
            return brokeredMessages?.Where(m => m != null).Select(m => new BrokeredMessageWrapper(m));
        }

        public void OnMessageAsync(Func<IBrokeredMessageWrapper, Task> callback, OnMessageOptions onMessageOptions)
        {
            // The pump calls this lambda once per message. A null message reaches callback as
            // null, and the callback's task is returned so the client awaits it.
            _subscriptionClient.OnMessageAsync(message => callback(message != null ? new BrokeredMessageWrapper(message) : null), onMessageOptions);
        }

        public void Close()
        {
            _subscriptionClient.Close();
        }
    }
}

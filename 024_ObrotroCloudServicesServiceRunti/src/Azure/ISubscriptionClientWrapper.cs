/*
 * Subscription abstraction that hands out wrapped messages through single or batch receives, with
 * optional server wait time. It also offers a push-style message pump through OnMessageAsync, and
 * Close.
 */
using System;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;
using System.Collections.Generic;

namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface ISubscriptionClientWrapper
    {
        Task<IBrokeredMessageWrapper> ReceiveAsync(TimeSpan serverWaitTime);
        Task<IEnumerable<IBrokeredMessageWrapper>> ReceiveBatchAsync(int messageCount);
        Task<IEnumerable<IBrokeredMessageWrapper>> ReceiveBatchAsync(int messageCount, TimeSpan serverWaitTime);
        void OnMessageAsync(Func<IBrokeredMessageWrapper, Task> callback, OnMessageOptions onMessageOptions);
        void Close();
    }
}

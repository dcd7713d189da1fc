/*
 * Exposes a StackExchange.Redis ChannelMessageQueue through IChannelMessageQueue, forwarding every
 * member unchanged to the wrapped queue, so callers can depend on the interface instead of the
 * library class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Redis.Wrappers.Interfaces;
using JetBrains.Annotations;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis.Wrappers
{
    public sealed class ChannelMessageQueueWrapper : IChannelMessageQueue
    {
        [NotNull] private readonly ChannelMessageQueue _channelMessageQueue;

        /// <summary>
        /// The queue is stored without a null check, so a null argument only shows up as a
        /// NullReferenceException when a member is first used.
        /// </summary>
        public ChannelMessageQueueWrapper([NotNull] ChannelMessageQueue channelMessageQueue)
        {
            _channelMessageQueue = channelMessageQueue;
        }
        
        public RedisChannel Channel => _channelMessageQueue.Channel;

        public void Unsubscribe(CommandFlags flags = CommandFlags.None)
        {
            _channelMessageQueue.Unsubscribe(flags);
        }

        public Task UnsubscribeAsync(CommandFlags flags = CommandFlags.None)
        {
            return _channelMessageQueue.UnsubscribeAsync(flags);
        }

        public void OnMessage(Func<ChannelMessage, Task> handler)
        {
            _channelMessageQueue.OnMessage(handler);
        }

        public void OnMessage(Action<ChannelMessage> handler)
        {
            _channelMessageQueue.OnMessage(handler);
        }

        public bool TryGetCount(out int count)
        {
            return _channelMessageQueue.TryGetCount(out count);
        }

        public bool TryRead(out ChannelMessage item)
        {
            return _channelMessageQueue.TryRead(out item);
        }

        /// <summary>
        /// Waits for the next message of this subscription; cancelling the token ends only this
        /// wait, not the subscription.
        /// </summary>
        public ValueTask<ChannelMessage> ReadAsync(CancellationToken cancellationToken = default)
        {
            return _channelMessageQueue.ReadAsync(cancellationToken);
        }

        /// <summary>
        /// The library's task for the end of this queue, so awaiting it waits until the
        /// subscription is over.
        /// </summary>
        public Task Completion => _channelMessageQueue.Completion;

        public override string ToString()
        {
            return _channelMessageQueue.ToString();
        }
    }
}

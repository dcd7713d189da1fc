/*
 * Describes the part of a Redis channel message queue that SubscribeOrderedAsync hands out,
 * letting callers read messages in order, register a handler or unsubscribe without depending on
 * the library type directly.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis.Wrappers.Interfaces
{
    public interface IChannelMessageQueue
    {
        RedisChannel Channel { get; }

        Task Completion { get; }

        void Unsubscribe(CommandFlags flags = CommandFlags.None);

        Task UnsubscribeAsync(CommandFlags flags = CommandFlags.None);

        void OnMessage(Func<ChannelMessage, Task> handler);

        void OnMessage(Action<ChannelMessage> handler);

        bool TryGetCount(out int count);

        bool TryRead(out ChannelMessage item);

        ValueTask<ChannelMessage> ReadAsync(CancellationToken cancellationToken = default);

        string ToString();
    }
}

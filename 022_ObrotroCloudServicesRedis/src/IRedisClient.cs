using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Redis.Wrappers.Interfaces;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    /// Event args carry the failure and connection types as strings together with the exception, if
    /// there was one.
    /// </summary>
    public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs e);

    /// <summary>
    /// Asynchronous Redis operations; every cancellation token is nullable, so callers may pass
    /// null.
    /// </summary>
    public interface IRedisClient : IDisposable
    {
        // --------------------- StringGET command ------------------------//
        Task<T> GetAsync<T>(string key, CancellationToken? cancellationToken);

        /// <summary>
        /// Returns the value together with an ETag for use with SetCheckedAsync or
        /// PersistCheckedAsync.
        /// </summary>
        Task<ETaggedValue<T>> GetCheckedAsync<T>(string key, CancellationToken? cancellationToken);

        // --------------------- StringSET command ------------------------//

        /// <summary>
        ///     Write type of <see cref="T" /> value into Redis (without expiration)
        ///     If key already exist old value will be overwritten.
        ///     <para />
        ///     Serialize object of type <see cref="T" />. Uses Newtonsoft.Json to serialize parameter value(provided it is not of
        ///     type string).
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task SetAsync<T>(string key, T value, TimeSpan? expiration, CancellationToken? cancellationToken);

        /// <summary>
        ///     Write type of <see cref="T" /> value into Redis (without expiration)
        ///     If key already exist old value will be overwritten.
        ///     Can be used to implement locks, with <see cref="When.NotExists" /> and passing a unique value as value argument.
        ///     <para />
        ///     Serialize object of type <see cref="T" />. Uses Newtonsoft.Json to serialize parameter value(provided it is not of
        ///     type string).
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>true if key was written, false if not set for any reason e.g. due to when condition</returns>
        Task<bool> SetAsync<T>(string key, T value, TimeSpan? expiration, When? when, CancellationToken? cancellationToken);

        /// <summary>
        ///     Write type <see cref="T" /> value into Redis if the eTag match the value stored in Redis (without expiration)
        ///     If key already exist and eTag match the old value will be overwritten.
        ///     <para />
        ///     Serialize object of type <see cref="T" />. Uses Newtonsoft.Json to serialize parameter value(provided it is not of
        ///     type string).
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <param name="eTag">value of ETag associated with the latest value in Redis.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<ETaggedValue<T>> SetCheckedAsync<T>(string key, T value, string eTag, TimeSpan? expiration,
            CancellationToken? cancellationToken);

        /// <summary>
        ///     Increases the number stored at key by increment.
        ///     If the key does not exist, it is set to 0 before performing the operation
        ///     <para />
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">number that will be added to existing value.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>the new value</returns>
        Task<long> StringIncreaseAsync(string key, long value, CancellationToken? cancellationToken);


        // --------------------- Commands with ETag Check------------------------//

        /// <summary>
        ///     Atomic Compare and Swap (CAS) on Redis key, for compatibility issue, this only checks key value,
        ///     when multiple micro-services share this state key, each should have their own
        ///     unique serialization using Newtonsoft.Json or using proto spec
        ///     <para />
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">value.</param>
        /// <param name="eTag">value of ETag associated with the latest value in Redis.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<ETaggedValue<T>> PersistCheckedAsync<T>(string key, T value, string eTag, CancellationToken? cancellationToken);

        /// <summary>
        ///     Removes the specified key. A key is ignored if it does not exist.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns> Task of bool, true if key is removed from cache</returns>
        Task<bool> DeleteAsync(string key, CancellationToken? cancellationToken);


        /// <summary>
        ///     Publishes a message into a given channel
        /// </summary>
        /// <typeparam name="T">Type of message </typeparam>
        /// <param name="channel">Redis Channel</param>
        /// <param name="message">any serializable message <see cref="T" /></param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>
        ///     the integer reply is the number of subscribers (not real clients) that the message was sent to.
        /// </returns>
        Task<long> PublishAsync<T>(string channel, T message, CancellationToken? cancellationToken);

        /// <summary>
        ///     Subscribes to a given  channel and listens for incoming messages in unordered fashion
        ///     https://redis.io/topics/pubsub
        ///     For bounded channels without back pressure this will prevent the reading task
        ///     from starting processing the next message until the provided handler returns execution
        ///     thus Redis might buffer and spill out excessive messages into the disk and block the Redis
        ///     message handling system.
        ///     <remarks>
        ///         USE SubscribeOrderedAsync for better control over message ordering and back pressure.
        ///     </remarks>
        /// </summary>
        /// <typeparam name="T">Type of message </typeparam>
        /// <param name="cancellationToken">Cancellation token</param>
        [Obsolete("Obsolete. Use SubscribeUnorderedAsync or SubscribeOrderedAsync.", true)]
        Task SubscribeAsync<T>(string channel, Func<string, T, Task> handler, CancellationToken? cancellationToken);

        /// <summary>
        /// Messages may be handled concurrently, so their order is not guaranteed.
        /// </summary>
        Task SubscribeUnorderedAsync<T>(string channel, Func<string, T, Task> handler, CancellationToken? cancellationToken);

        /// <summary>
        /// The caller drains the returned queue; messages are kept until read.
        /// </summary>
        Task<IChannelMessageQueue> SubscribeOrderedAsync(string channel, CancellationToken? cancellationToken);

        /// <summary>
        /// Stops both ordered and unordered subscriptions on the channel.
        /// </summary>
        Task UnsubscribeAsync(string channel, CancellationToken? cancellationToken);

        /// <summary>
        ///     Executes the given Lua script by sending both the script
        ///     and the keys and args to Redis.
        /// </summary>
        Task<T> ExecuteScriptAsync<T>(string script, IList<string> keys, IList<object> values, CancellationToken? cancellationToken);


        /// <summary>
        /// Set commands take string members directly; only SetRandomMemberAsync converts the result
        /// to T.
        /// </summary>
        Task<bool> SetContainsAsync(string key, string value, CancellationToken? cancellationToken);

        Task<T> SetRandomMemberAsync<T>(string key, CancellationToken? cancellationToken);

        Task<bool> SetAddAsync(string key, string value, CancellationToken? cancellationToken);

        Task<bool> SetRemoveAsync(string key, string value, CancellationToken? cancellationToken);

        /// <summary>
        /// Returns false when the key does not exist.
        /// </summary>
        Task<bool> KeyExpireAsync(string key, TimeSpan expiry, CancellationToken? cancellationToken);

        Task<long> SetLengthAsync(string key, CancellationToken? cancellationToken);

        /// <summary>
        /// Same events as the connection manager's, raised for connection loss and recovery.
        /// </summary>
        event ConnectionEventHandler ConnectionFailed;

        event ConnectionEventHandler ConnectionRestored;

        // --------------------- Sorted Set APIs ------------------------//

        Task<double?> SortedSetScore(string key, string value, CancellationToken? cancellationToken);

        /// <summary>
        ///     Adds the specified member with the specified score to the sorted set stored at key.
        ///     If member is already a member of the sorted set, the score is updated.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <param name="score">Score of the Value.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<bool> SortedSetAddAsync(string key, string value, double score, CancellationToken? cancellationToken);

        /// <summary>
        ///     Removes the specified member from the sorted set.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<bool> SortedSetRemoveAsync(string key, string value, CancellationToken? cancellationToken);

        /// <summary>
        ///     Removes all elements in the sorted set with scores between min and max.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="start">Minimum score</param>
        /// <param name="stop">Maximum score</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<long> SortedSetRemoveRangeByScoreAsync(string key, double start, double stop, CancellationToken? cancellationToken);

        /// <summary>
        ///     Returns the number of elements in the sorted set with scores between min and max.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="start">Minimum score</param>
        /// <param name="stop">Maximum score</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<long> SortedSetLengthAsync(string key, double start, double stop, CancellationToken? cancellationToken);
    }
}

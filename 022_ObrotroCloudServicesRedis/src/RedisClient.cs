using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.Redis.Wrappers;
using Obrotro.CloudServices.Redis.Wrappers.Interfaces;
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RedisValue = StackExchange.Redis.RedisValue;

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    /// A client for sending and receiving cached data to a Redis store. Uses the StackExchange.Redis library under the hood.
    /// </summary>
    public sealed class RedisClient : IRedisClient
    {
        private readonly IRedisConfiguration _configuration;
        private readonly IRedisConnectionManager _connectionManager;
        private readonly bool _disposeManager;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisClient"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="connectionManager">The connection manager.</param>
        /// <exception cref="System.ArgumentNullException">configuration</exception>
        /// <exception cref="System.ArgumentException">Database</exception>
        public RedisClient(IRedisConfiguration configuration, IRedisConnectionManager connectionManager = null)
            : this(configuration, connectionManager, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisClient"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="connectionManager">Redis connection provider. If <code>null</code> a new instance is created and configured from the configuration parameter.</param>
        /// <param name="disposeManager">If <code>true</code> the provided <paramref name="connectionManager"/> will be disposed when the client
        /// is disposed. This parameter is ignored if <paramref name="connectionManager"/> is <code>null</code>;</param>
        /// <exception cref="System.ArgumentNullException">configuration</exception>
        /// <exception cref="System.ArgumentException">Database</exception>
        public RedisClient(IRedisConfiguration configuration, IRedisConnectionManager connectionManager, bool disposeManager = false)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            // The database index is checked once here and then used for every GetDatabase call.
            if (configuration.Database < 0)
            {
                throw new ArgumentException(nameof(configuration.Database));
            }

            _configuration = configuration;
            // A caller-supplied manager is used as is. Otherwise one is created from the
            // configuration.
            _connectionManager = connectionManager ?? RedisConnectionManager.Create(configuration, null, true);
            // Only a manager passed in by the caller can be disposed by this client, and only when
            // disposeManager is true. A manager created in this constructor leaves the flag false.
            _disposeManager = connectionManager != null && disposeManager;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisClient"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="System.ArgumentNullException">configuration</exception>
        /// <exception cref="System.ArgumentException">Database</exception>
        [Obsolete]
        public RedisClient(IRedisConfiguration configuration, ILogger logger)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }
            if (configuration.Database < 0)
            {
                throw new ArgumentException(nameof(configuration.Database));
            }

            _configuration = configuration;
            _connectionManager = RedisConnectionManager.Create(configuration, logger, true);
        }

        /// <inheritdoc/>
        public event ConnectionEventHandler ConnectionFailed
        {
            // Handlers are attached through the connection manager to its connection context, so
            // they stay attached as long as that context does (for a shared connection, the life of
            // the process), not only for the life of this client.
            add { _connectionManager.ConnectionFailed += value; }
            remove { _connectionManager.ConnectionFailed -= value; }
        }

        /// <inheritdoc/>
        public event ConnectionEventHandler ConnectionRestored
        {
            add { _connectionManager.ConnectionRestored += value; }
            remove { _connectionManager.ConnectionRestored -= value; }
        }

        /// <summary>
        /// Retrieves a value from the key value cache
        /// </summary>
        /// <typeparam name="T">The type of the value to retrieve</typeparam>
        /// <param name="key">The value's unique identifier</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The value</returns>
        public async Task<T> GetAsync<T>(string key,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key == string.Empty)
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            var result = await database.StringGetAsync(key).ConfigureAwait(false);

            // RedisValue converts to string here. A missing key gives null and returns default(T);
            // an empty stored string does the same.
            if (string.IsNullOrEmpty(result))
            {
                return default(T);
            }

            // For string, the stored text is returned as is, without JSON parsing. Other types are
            // deserialized as JSON.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)result.ToString();
            }

            return JsonConvert.DeserializeObject<T>(result);
        }

        /// <summary>
        /// Increases a key by a given amount or creates a new key.
        /// </summary>
        public async Task<long> StringIncreaseAsync(
            string key,
            long value,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            // Redis INCRBY: a missing key counts as 0, so increasing it by 5 creates it with 5. A
            // stored value that is not an integer, or a result that overflows a 64-bit integer,
            // makes the server return an error.
            return await database.StringIncrementAsync(key, value).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <typeparam name="T">The type </typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="expiration">The expiration.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="System.ArgumentNullException">key or value</exception>
        /// <exception cref="System.ArgumentException">Could not serialize value for key, value</exception>
        public async Task SetAsync<T>(
            string key,
            T value,
            TimeSpan? expiration,
            CancellationToken? cancellationToken)
        {
            await SetAsync(key, value, expiration, When.Always, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <typeparam name="T">The type </typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="expiration">The expiration.</param>
        /// <param name="when">Indicates whether the operation should run always or only set or only update the key.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="System.ArgumentNullException">key or value</exception>
        /// <exception cref="System.ArgumentException">Could not serialize value for key, value</exception>
        public Task<bool> SetAsync<T>(
            string key,
            T value,
            TimeSpan? expiration,
            When? when,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key == string.Empty)
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // A string is stored as is, so that GetAsync of string reads it back unchanged; any
            // other value is stored as JSON.
            if (!TrySerializeObject(value, out var valueString))
            {
                throw new ArgumentException("Could not serialize value for key.", nameof(value));
            }
            return SetInternalAsync(key, typeof(T) == typeof(string) ? (string)(object)value : valueString, expiration, when, cancellationToken);
        }

        /// <summary>
        /// Gets an <see cref="ETaggedValue{T}"/> from the cache.
        /// </summary>
        public async Task<ETaggedValue<T>> GetCheckedAsync<T>(
            string key,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key == string.Empty)
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            var hashEntries = await database
                .HashGetAllAsync(key)
                .ConfigureAwait(false);

            string value = string.Empty;
            string eTag = string.Empty;

            if (hashEntries != null && hashEntries.Any())
            {
                foreach (var entry in hashEntries)
                {
                    // Fields other than ETag and Value are ignored. If a field appears twice, the
                    // last one wins.
                    switch ((string)entry.Name)
                    {
                        case ETaggedFields.Tag:
                            eTag = entry.Value;
                            break;
                        case ETaggedFields.Value:
                            value = entry.Value;
                            break;
                    }
                }
            }

            // A missing key gives an empty entry list, so both fields stay empty and the default
            // value is returned. An entry with an empty Value field is treated the same way.
            if (string.IsNullOrEmpty(value))
            {
                return ETaggedValue<T>.Default;
            }

            // An entry that has a value but no tag gets a new tag made here. That tag is not
            // written back to the store.
            if (string.IsNullOrEmpty(eTag))
            {
                eTag = GenerateETag();
            }

            return new ETaggedValue<T>(JsonConvert.DeserializeObject<T>(value), eTag);
        }

        /// <summary>
        /// Sets a value in the cache in a checked manner. Returns the new eTag on success;
        /// throws an <see cref="InvalidOperationException"/> on failure.
        /// </summary>
        public Task<ETaggedValue<T>> SetCheckedAsync<T>(
            string key,
            T value,
            string eTag,
            TimeSpan? expiration,
            CancellationToken? cancellationToken)
        {
            return SetCheckedAsyncCore(key, value, eTag, expiration ?? _configuration.DefaultExpiration, cancellationToken);
        }

        /// <summary>
        /// Sets a value in the cache in a checked manner and removes its expiration. Returns the new eTag on success;
        /// throws an <see cref="InvalidOperationException"/> on failure.
        /// </summary>
        public Task<ETaggedValue<T>> PersistCheckedAsync<T>(
            string key,
            T value,
            string eTag,
            CancellationToken? cancellationToken)
        {
            return SetCheckedAsyncCore(key, value, eTag, null, cancellationToken);
        }

        /// <summary>
        /// Shared by SetCheckedAsync and PersistCheckedAsync, which differ only in the expiration
        /// passed in. A null expiration here means the key's time-to-live is removed, not that a
        /// default applies; SetCheckedAsync has already swapped null for the configured default.
        /// </summary>
        private async Task<ETaggedValue<T>> SetCheckedAsyncCore<T>(
            string key,
            T value,
            string eTag,
            TimeSpan? expiration,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key == string.Empty)
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (!TrySerializeObject(value, out var valueString))
            {
                throw new ArgumentException("Could not serialize value.", nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            // The condition and both hash writes go into one MULTI/EXEC transaction, so the tag
            // check and the write happen together on the server. Another client cannot change the
            // entry between the check and the write.
            var tran = database.CreateTransaction();
            // A null, empty or "*" tag adds no condition, so the write always goes through and
            // replaces whatever is stored.
            if (!IsWildcard(eTag))
            {
                // The transaction only commits if the stored "ETag" field still equals the tag the
                // caller read. A key or field that is missing does not match a non-wildcard tag.
                tran.AddCondition(Condition.HashEqual(key, ETaggedFields.Tag, eTag));
            }

            // The new tag is made on the client before execution, so it can be returned without
            // another round trip. The caller passes it to the next checked write.
            var newTag = GenerateETag();
            // Transaction commands are queued and not awaited. Their tasks only complete after
            // ExecuteAsync, so awaiting them here would never finish.
            tran.HashSetAsync(key, ETaggedFields.Value, valueString);
            tran.HashSetAsync(key, ETaggedFields.Tag, newTag);
            // No expiration means KEY PERSIST, which clears any TTL left from an earlier checked
            // set.
            if (!expiration.HasValue)
            {
                tran.KeyPersistAsync(key);
            }
            else
            {
                tran.KeyExpireAsync(key, expiration);
            }

            // ExecuteAsync returns false when the tag condition fails. None of the queued writes
            // are applied in that case.
            if (!await tran.ExecuteAsync().ConfigureAwait(false))
            {
                throw new InvalidOperationException("Checked SET failed. The key may have been modified by another client after it was read.");
            }

            return new ETaggedValue<T>(value, newTag);
        }

        /// <summary>
        /// Determines whether the specified set contains the given value.
        /// </summary>
        /// <param name="key">The key of the set.</param>
        /// <param name="value">The value.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="ArgumentException">key</exception>
        /// <exception cref="ArgumentNullException">value</exception>
        public async Task<bool> SetContainsAsync(string key, string value,
            CancellationToken? cancellationToken)
        {
            // Keys that are only whitespace are rejected here. GetAsync, SetAsync and DeleteAsync
            // reject only null and empty keys.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            return await database.SetContainsAsync(key, value).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a random member of the given set.
        /// </summary>
        /// <typeparam name="T">The type of member.</typeparam>
        /// <param name="key">The key of the set.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A random member of the given set.</returns>
        /// <exception cref="ArgumentException">key</exception>
        /// <remarks>
        /// For reference types, if the member does not exist, <c>null</c> is returned.
        /// For Nullable&lt;T&gt;, a <see cref="CacheResult"/> object is returned, so that the caller can determine if the member exists.
        /// For value types, a default instance of T is returned if the member does not exist; make sure that is not a valid member.
        /// </remarks>
        public async Task<T> SetRandomMemberAsync<T>(string key,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            // With dynamic, the conversion from RedisValue to T is resolved at runtime through
            // RedisValue's conversion operators. A T with no such conversion fails at runtime, not
            // at compile time.
            dynamic member = await database.SetRandomMemberAsync(key).ConfigureAwait(false);

            if (typeof(T) == typeof(CacheResult))
            {
                // T is Nullable<U> - wrap the result
                return (T)(dynamic)new CacheResult(member);
            }
            else
            {
                // T is reference or basic type
                return (T)member;
            }
        }

        /// <summary>
        /// Adds the specified value to the set.
        /// </summary>
        /// <param name="key">The key of the set.</param>
        /// <param name="value">The value to add.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><c>true</c> if the value was added to the set; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentException">key</exception>
        /// <exception cref="ArgumentNullException">value</exception>
        public async Task<bool> SetAddAsync(string key, string value,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            return await database.SetAddAsync(key, value).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the specified value from the set.
        /// </summary>
        /// <param name="key">The key of the set.</param>
        /// <param name="value">The value to remove.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><c>true</c> if the value existed in the set; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentException">key</exception>
        /// <exception cref="ArgumentNullException">value</exception>
        public async Task<bool> SetRemoveAsync(string key, string value,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            return await database.SetRemoveAsync(key, value);
        }

        /// <summary>
        /// Sets time-to-live for given key.
        /// </summary>
        /// <param name="key">The key of value.</param>
        /// <param name="expiry">The TTL.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><c>true</c> if operation was successful; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentException">key</exception>
        public async Task<bool> KeyExpireAsync(string key, TimeSpan expiry,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            // Returns false when the key does not exist, since there is then nothing to expire.
            return await database.KeyExpireAsync(key, expiry)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns cardinality of set, i.e. count of elements.
        /// </summary>
        /// <param name="key">The key of the set.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="ArgumentException">key</exception>
        public async Task<long> SetLengthAsync(string key,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            return await database.SetLengthAsync(key).ConfigureAwait(false);
        }

        private static bool IsWildcard(string eTag)
        {
            // Null, empty and "*" all mean "match any stored tag".
            return string.IsNullOrEmpty(eTag) || eTag == "*";
        }

        private static string GenerateETag()
        {
            // Round-trip "O" format of the current UTC time, to 100-nanosecond ticks with a
            // trailing Z. The tag is compared as an exact string.
            return DateTime.UtcNow.ToString("O");
        }

        /// <summary>
        /// Deletes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="System.ArgumentNullException">key</exception>
        /// <exception cref="System.ArgumentException">key</exception>
        public async Task<bool> DeleteAsync(string key,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key == string.Empty)
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);
            // Returns false when the key did not exist.
            return await database.KeyDeleteAsync(key).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the score of the specified member in the sorted set stored at key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The member.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="System.ArgumentNullException">key</exception>
        /// <exception cref="System.ArgumentException">key</exception>
        public async Task<double?> SortedSetScore(string key, string value,
            CancellationToken? cancellationToken)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key == string.Empty)
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);
            // Null when the key or the member does not exist.
            return await database.SortedSetScoreAsync(key, value).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds the specified member with the specified score to the sorted set stored at key. If the specified
        /// member is already a member of the sorted set, the score is updated and the element reinserted at the
        /// right position to ensure the correct ordering.
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="value">The value to add.</param>
        /// <param name="score">The score.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><c>true</c> if the value was added to the set; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentException">key</exception>
        /// <exception cref="ArgumentNullException">value</exception>
        public async Task<bool> SortedSetAddAsync(string key, string value, double score,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            // Returns false when the member already existed. Its score is still updated in that
            // case.
            return await database.SortedSetAddAsync(key, value, score);
        }

        /// <summary>
        /// Removes the specified member from the sorted set stored at key. Non existing members are ignored.
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="value">The value to remove.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns><c>true</c> if the value was removed; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentException">key</exception>
        /// <exception cref="ArgumentNullException">value</exception>
        public async Task<bool> SortedSetRemoveAsync(string key, string value,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            return await database.SortedSetRemoveAsync(key, value);
        }

        /// <summary>
        /// Removes all elements in the sorted set at key with a (score >= start and score <= stop).
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="start">The minimum score.</param>
        /// <param name="stop">The maximum score.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The number of elements removed.</returns>
        /// <exception cref="ArgumentException">key</exception>
        public async Task<long> SortedSetRemoveRangeByScoreAsync(string key, double start, double stop,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            // Both bounds are inclusive. For scores 1, 2 and 3 with start 1 and stop 2, two
            // members are removed.
            return await database.SortedSetRemoveRangeByScoreAsync(key, start, stop);
        }

        /// <summary>
        /// Returns the sorted set length of the bounded values in the sorted set stored at key.
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="start">The minimum score or -1 for the start value.</param>
        /// <param name="stop">The maximum score or -1 for the end value.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The sorted set length of the bounded values in the sorted set stored at key.</returns>
        /// <exception cref="ArgumentException">key</exception>
        public Task<long> SortedSetLengthAsync(string key, double start, double stop,
            CancellationToken? cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            return SortedSetLengthInternalAsync(key, start, stop, cancellationToken);
        }

        /// <summary>
        /// Publishes a message to a Redis pub/sub channel.
        /// </summary>
        /// <typeparam name="T">The type of message</typeparam>
        /// <param name="channel">The channel to publish the message to.</param>
        /// <param name="message">The message to publish.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <exception cref="System.ArgumentNullException">channel</exception>
        /// <exception cref="System.ArgumentException">message</exception>
        public async Task<long> PublishAsync<T>(string channel, T message,
            CancellationToken? cancellationToken)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }
            // A null message is not rejected. It serializes to the text "null" and is published as
            // that. A string message is published as is, as SubscribeUnorderedAsync of string reads it.
            if (!TrySerializeObject(message, out var messageString))
            {
                throw new ArgumentException(nameof(message));
            }

            var publisher = await GetSubscriber(cancellationToken).ConfigureAwait(false);

            // Returns the number of subscribers that received the message, as reported by Redis
            // PUBLISH. The result is 0 when nobody is listening.
            return await publisher.PublishAsync(channel, message is string text && typeof(T) == typeof(string) ? text : messageString).ConfigureAwait(false);
        }

        /// <summary>
        /// Subscribes to a Redis pub/sub channel.
        /// </summary>
        /// <typeparam name="T">The type of message</typeparam>
        /// <param name="channel">The channel to subscribe to.</param>
        /// <param name="handler">The message handler to call when a message is delivered.</param>
        [Obsolete("Obsolete. Use SubscribeUnorderedAsync or SubscribeOrderedAsync.", true)]
        public Task SubscribeAsync<T>(string channel, Func<string, T, Task> handler, CancellationToken? cancellationToken)
        {
            // Always throws. The error-level Obsolete attribute also makes any call fail at
            // compile time.
            throw new NotSupportedException("Obsolete. Use SubscribeUnorderedAsync or SubscribeOrderedAsync.");
        }

        /// <summary>
        /// Subscribes to a Redis pub/sub channel delivering messages in unordered manner as soon as any processing thread is available for the callback.
        /// </summary>
        /// <typeparam name="T">The type of message</typeparam>
        /// <param name="channel">The channel to subscribe to.</param>
        /// <param name="handler">The message handler to call when a message is delivered.</param>
        public async Task SubscribeUnorderedAsync<T>(string channel, Func<string, T, Task> handler, CancellationToken? cancellationToken)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            var subscriber = await GetSubscriber(cancellationToken).ConfigureAwait(false);

            // Runs once per delivered message on the library's delivery thread. Any exception from
            // deserializing or from the handler is caught inside, so a bad message is dropped and
            // the subscription stays active.
            Action<RedisChannel, RedisValue> callback =
                (chann, msg) =>
                {
                    try
                    {
                        // For string, the raw message text is passed through without JSON parsing.
                        // Every other type is read as JSON.
                        var expectedOutput = typeof(T) != typeof(string)
                            ? JsonConvert.DeserializeObject<T>(msg)
                            : (T)(object)msg.ToString();

                        var handlerTimeout = TimeSpan.FromSeconds(90d);

                        // Blocks the delivery thread until the handler finishes or 90 seconds
                        // pass. After a timeout the callback returns and the handler task keeps
                        // running; its result is not observed.
                        handler(chann, expectedOutput)
                            .Wait(handlerTimeout);
                    }
                    catch (Exception)
                    {
                    }
                };

            await subscriber.SubscribeAsync(channel, callback).ConfigureAwait(false);
        }

        /// <summary>
        /// Subscribes to a Redis pub/sub channel delivering messages in ordered manner based on the message queue.
        /// </summary>
        /// <param name="channel">The channel to subscribe to.</param>
        /// <returns>ordered Redis pub/sub channel</returns>
        public async Task<IChannelMessageQueue> SubscribeOrderedAsync(string channel, CancellationToken? cancellationToken)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }

            var subscriber = await GetSubscriber(cancellationToken).ConfigureAwait(false);

            // The library's channel queue hands over messages one at a time, in the order they
            // arrive.
            return new ChannelMessageQueueWrapper(await subscriber.SubscribeAsync(channel).ConfigureAwait(false));
        }

        /// <summary>
        /// Unsubscribes all handlers from 1 Redis pub/sub channel.
        /// </summary>
        /// <param name="channel">The channel to unsubscribe from.</param>
        public async Task UnsubscribeAsync(string channel, CancellationToken? cancellationToken)
        {
            if (channel == null)
            {
                throw new ArgumentNullException(nameof(channel));
            }
            
            var subscriber = await GetSubscriber(cancellationToken).ConfigureAwait(false);

            // Removes every handler on this connection for the channel, including ones added
            // through other clients that share the same connection manager.
            await subscriber.UnsubscribeAsync(channel).ConfigureAwait(false);
        }

        private async Task<ISubscriber> GetSubscriber(CancellationToken? cancellationToken)
        {
            // A null token becomes CancellationToken.None. A connection is requested from the
            // manager on every call instead of being cached here.
            var connection = await _connectionManager.GetConnectionAsync(cancellationToken ?? CancellationToken.None)
                .ConfigureAwait(false);

            return connection.GetSubscriber();
        }

        /// <inheritdoc />
        public async Task<T> ExecuteScriptAsync<T>(string script, IList<string> keys = null, IList<object> values = null,
            CancellationToken? cancellationToken = null)
        {
            if (script == null)
            {
                throw new ArgumentNullException(nameof(script));
            }
            // The null check comes first so that a null script gives ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(script))
            {
                throw new ArgumentException(nameof(script));
            }

            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            var redisKeys = keys?.Select(k => (RedisKey)k).ToArray();
            // Each value is converted to RedisValue through dynamic dispatch, so only types that
            // RedisValue converts from implicitly (such as string, numbers, bool and byte[]) are
            // accepted. Other types throw at runtime.
            var redisValues = values?.Select(v => (RedisValue)(dynamic)v).ToArray();

            // RedisResult is cast to T through its explicit conversion operators, resolved at
            // runtime in the same way as the arguments.
            dynamic result = await database.ScriptEvaluateAsync(script, redisKeys, redisValues).ConfigureAwait(false);

            return (typeof(T) == typeof(CacheResult))
                // T is Nullable<U> - wrap the result
                ? (T) (dynamic) new CacheResult(result)
                : (T) result;
        }

        /// <summary>
        /// Disposes the client
        /// </summary>
        public void Dispose()
        {
            // Calling Dispose more than once is harmless; later calls return at once.
            if (_disposed)
            {
                return;
            }

            if (_disposeManager)
            {
                (_connectionManager as IDisposable)?.Dispose();
            }

            _disposed = true;
        }

        private async Task<IDatabase> GetDatabase(CancellationToken? cancellationToken)
        {
            var connection = await _connectionManager.GetConnectionAsync(cancellationToken ?? CancellationToken.None)
                .ConfigureAwait(false);

            return connection.GetDatabase(_configuration.Database);
        }

        private static bool TrySerializeObject(object value, out string output)
        {
            // On failure the output is empty. Any exception thrown by the serializer is turned
            // into a false result.
            output = string.Empty;

            try
            {
                output = JsonConvert.SerializeObject(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<bool> SetInternalAsync(string key, string valueString, TimeSpan? expiration,
            When? when, CancellationToken? cancellationToken)
        {
            // A null expiration falls back to the configured default. A null When becomes
            // default(When), which is When.Always.
            return await (await GetDatabase(cancellationToken).ConfigureAwait(false))
                .StringSetAsync(key, valueString, expiration ?? _configuration.DefaultExpiration, when ?? default(When))
                .ConfigureAwait(false);
        }

        private async Task<long> SortedSetLengthInternalAsync(string key, double start, double stop,
            CancellationToken? cancellationToken)
        {
            var database = await GetDatabase(cancellationToken).ConfigureAwait(false);

            return await database.SortedSetLengthAsync(key, start, stop).ConfigureAwait(false);
        }

        internal IRedisConnectionManager ConnectionManager
        {
            get { return _connectionManager; }
        }

        /// <summary>
        /// These are the hash field names of every checked entry in the store. Renaming them makes
        /// existing entries unreadable to GetCheckedAsync and makes their tag checks fail.
        /// </summary>
        private static class ETaggedFields
        {
            public const string Tag = "ETag";
            public const string Value = "Value";
        }
    }
}

/*
 * Keeps a single StackExchange.Redis connection per endpoint and password, shared through a static
 * map unless a private one is asked for, and hands it to callers once it is ready. A manager
 * resolves its connection context in its constructor. Creating a context starts a background loop
 * that retries every ConnectInterval until one connection succeeds or the context is cancelled.
 * GetConnectionAsync waits on that result for up to ConnectTimeout, and the library's failure and
 * restore events are turned into ConnectionEventArgs and raised through the context.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.Security.Cryptography;
using JetBrains.Annotations;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis
{
    public sealed class RedisConnectionManager : IRedisConnectionManager, IDisposable
    {
        // this dictionary represents per server connection as key connection id is server host + password hash
        private static readonly ConcurrentDictionary<string, Lazy<RedisConnectionContext>> Connections =
            new ConcurrentDictionary<string, Lazy<RedisConnectionContext>>();

        private RedisConnectionManager(
            [NotNull] IRedisConfiguration configuration,
            [NotNull] IRedisConnectionProvider connectionProvider,
            ILogger logger, bool shareable)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            ConnectionProvider = connectionProvider ?? throw new ArgumentNullException(nameof(connectionProvider));
            Endpoint = configuration.Endpoint ?? throw new ArgumentException(nameof(Endpoint));
            Password = configuration.Password ?? throw new ArgumentException(nameof(Password));
            ConnectInterval = configuration.ConnectInterval;
            ConnectTimeout = configuration.ConnectTimeout;
            AsyncTimeout = configuration.AsyncTimeout;
            SyncTimeout = configuration.SyncTimeout;
            // The provider, endpoint, password and timeouts are assigned before this call because
            // creating a new context runs ConnectRedisAsync at once, and that method reads those
            // members of this manager.
            ConnectionContext = GetConnectionContext(configuration, shareable);
            Log = logger;
        }

        /// <summary>
        /// Raised from library callbacks on library threads; handlers should return quickly.
        /// Handlers are kept by the connection context, so every manager sharing it gets the events
        /// of the shared connection; the sender is that connection.
        /// </summary>
        public event ConnectionEventHandler ConnectionFailed
        {
            add { ConnectionContext.ConnectionFailed += value; }
            remove { ConnectionContext.ConnectionFailed -= value; }
        }

        public event ConnectionEventHandler ConnectionRestored
        {
            add { ConnectionContext.ConnectionRestored += value; }
            remove { ConnectionContext.ConnectionRestored -= value; }
        }

        public ILogger Log { get; set; }

        public string Endpoint { get; }

        public string Password { get; }

        public TimeSpan ConnectInterval { get; }

        public TimeSpan ConnectTimeout { get; }
        public TimeSpan AsyncTimeout { get; }
        public TimeSpan SyncTimeout { get; }
        private RedisConnectionContext ConnectionContext { get; }
        private IRedisConnectionProvider ConnectionProvider { get; }

        internal static RedisConnectionManager Create(
            [NotNull] IRedisConfiguration configuration,
            [NotNull] IRedisConnectionProvider connectionProvider,
            ILogger logger = null, 
            bool shareable = true)
        {
            return new RedisConnectionManager(
                configuration,
                connectionProvider,
                logger,
                shareable);
        }

        public static RedisConnectionManager Create([NotNull] IRedisConfiguration configuration,
            ILogger logger = null, 
            bool shareable = true)
        {
            return Create(configuration, new RedisConnectionProvider(), logger, shareable);
        }

        private static void OnConnectionFailed(RedisConnectionContext connectionContext, object sender, ConnectionFailedEventArgs args)
        {
            // Copies the library's event data into ConnectionEventArgs as strings; when args is
            // null, every field stays null instead of throwing.
            connectionContext.OnConnectionFailed(sender, new ConnectionEventArgs
            {
                ConnectionFailureType = args?.FailureType.ToString(),
                ConnectionType = args?.ConnectionType.ToString(),
                Exception = args?.Exception
            });
        }

        private static void OnConnectionRestored(RedisConnectionContext connectionContext, object sender, ConnectionFailedEventArgs args)
        {
            connectionContext.OnConnectionRestored(sender, new ConnectionEventArgs
            {
                ConnectionFailureType = args?.FailureType.ToString(),
                ConnectionType = args?.ConnectionType.ToString(),
                Exception = args?.Exception
            });
        }

        private static string GetConnectionId(IRedisConfiguration configuration)
        {
            // Only a SHA-256 hash of the password goes into the key, and the endpoint is
            // lower-cased, so endpoints that differ only in letter case and share a password map
            // to one connection.
            var hash = CryptoUtils.GetSha256HashString(configuration.Password);

            return configuration.Endpoint.ToLower() + ":" + hash;
        }

        private Lazy<RedisConnectionContext> CreateShareableConnection()
        {
            // Lazy defers building the context, and with it the connect loop, until Value is read.
            // GetOrAdd may call its factory more than once under contention, but only the Lazy
            // kept in the map has Value read, so one loop starts per key.
            return new Lazy<RedisConnectionContext>(() =>
                new RedisConnectionContext(ConnectRedisAsync, true));
        }
        
        private RedisConnectionContext GetConnectionContext(IRedisConfiguration configuration, bool shareable)
        {
            if (!shareable)
            {
                return new RedisConnectionContext(ConnectRedisAsync, false);
            }
            
            var connectionId = GetConnectionId(configuration);

            // The first manager to create the entry runs the shared connect loop with its own
            // settings and logger. Later managers with the same key get that context, and their
            // failure and restore handlers are kept by it, so they get its events too.
            return Connections.GetOrAdd(connectionId, _ => CreateShareableConnection()).Value;
        }

        // https://stackexchange.github.io/StackExchange.Redis/Configuration.html
        private async Task ConnectRedisAsync(RedisConnectionContext connectionContext)
        {
            var options = new ConfigurationOptions();
            options.EndPoints.Add(Endpoint);
            options.Password = Password;
            options.Ssl = true;
            options.ConnectTimeout = (int)ConnectTimeout.TotalMilliseconds;
            options.SyncTimeout = (int)SyncTimeout.TotalMilliseconds;
            options.AsyncTimeout = (int)AsyncTimeout.TotalMilliseconds;
            // With AbortOnConnectFail false, the library returns a multiplexer even before the
            // server is reachable and reconnects on its own, so the catch below is reached only
            // when the connect call itself throws.
            options.AbortOnConnectFail = false;
            options.SslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            
            try
            {
                while (!connectionContext.CancellationSource.IsCancellationRequested)
                {
                    try
                    {
                        var connection = await ConnectionProvider.ConnectAsync(options).ConfigureAwait(false);
                        
                        // This completes ConnectionTask for every waiting GetConnectionAsync;
                        // SetResult throws if called twice, and the return below leaves the loop
                        // after the first success.
                        connectionContext.CompletionSource.SetResult(connection);

                        // The handlers capture the context, not this manager, so the events reach
                        // every manager attached to a shared context.
                        connection.ConnectionFailed += (sender, args) => { OnConnectionFailed(connectionContext, sender, args); };
                        connection.ConnectionRestored += (sender, args) => { OnConnectionRestored(connectionContext, sender, args); };
                        
                        return;
                    }
                    catch (Exception e)
                    {
                        // Failures are only logged, never rethrown, so a bad endpoint keeps this
                        // loop retrying until the context is cancelled; with no logger, the
                        // failures pass silently.
                        Log?.Write($"Redis connect failed with exception {e.Message}, will retry in {ConnectInterval.TotalSeconds} seconds.");
                    }

                    // Cancelling the context makes this delay throw OperationCanceledException,
                    // which the outer catch absorbs, so the loop task ends normally and
                    // ConnectionTask is never set.
                    await Task.Delay(ConnectInterval, connectionContext.CancellationSource.Token)
                        .ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
        
        public void Dispose()
        {
            DisposeAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// For a shared context this does nothing, so the connection outlives the manager.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (ConnectionContext != null)
            {
                await ConnectionContext.DisposeAsync().ConfigureAwait(false);
            }
        }

        public async Task<IConnectionMultiplexer> GetConnectionAsync(CancellationToken cancellationToken)
        {
            // Waits at most ConnectTimeout, 30 seconds by default. If no connection exists by
            // then, an OperationCanceledException is thrown while the loop keeps retrying, so a
            // later call can still succeed.
            var connection = await TaskExtensions.WaitAsync(ConnectionContext.ConnectionTask, ConnectTimeout, cancellationToken)
                .ConfigureAwait(false);
            
            return connection;
        }
    }
}

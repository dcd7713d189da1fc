/*
 * Owns one connection attempt and its outcome. The factory passed in is started during
 * construction and completes CompletionSource with a connection, watching CancellationSource to
 * know when to stop retrying. ConnectionTask exposes that outcome, and the two events relay the
 * connection's failure and restore notifications to any attached handlers. Disposal cancels the
 * attempt, waits for it, then closes any connection it produced, but a shareable context ignores
 * disposal entirely.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis
{
    internal sealed class RedisConnectionContext : IDisposable, IAsyncDisposable
    {
        private readonly Task _connectionInitializer;

        private bool _disposed;

        public RedisConnectionContext([NotNull] Func<RedisConnectionContext, Task> connectionFactory, bool shareable)
        {
            if (connectionFactory == null)
            {
                throw new ArgumentNullException(nameof(connectionFactory));
            }

            IsShareable = shareable;
            CancellationSource = new CancellationTokenSource();
            // RunContinuationsAsynchronously keeps awaiters of ConnectionTask from running inline
            // on the thread that calls SetResult, which is the connect loop.
            CompletionSource =
                new TaskCompletionSource<IConnectionMultiplexer>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The factory gets this context before the constructor returns, so the properties
            // above must already be set; a null task is rejected.
            _connectionInitializer = connectionFactory(this) ??
                                     throw new ArgumentException(nameof(connectionFactory));
        }

        public bool IsShareable { get; }

        public CancellationTokenSource CancellationSource { get; }

        public TaskCompletionSource<IConnectionMultiplexer> CompletionSource { get; }

        [NotNull] public Task<IConnectionMultiplexer> ConnectionTask => CompletionSource.Task;

        /// <summary>
        /// Raised for the connection of this context; the managers that share the context add
        /// their handlers here.
        /// </summary>
        public event ConnectionEventHandler ConnectionFailed;

        public event ConnectionEventHandler ConnectionRestored;

        public void OnConnectionFailed(object sender, ConnectionEventArgs e)
        {
            ConnectionFailed?.Invoke(sender, e);
        }

        public void OnConnectionRestored(object sender, ConnectionEventArgs e)
        {
            ConnectionRestored?.Invoke(sender, e);
        }

        public void Dispose()
        {
            // Shareable contexts are reused by several managers, so neither dispose path closes
            // them.
            if (IsShareable || _disposed)
            {
                return;
            }
            
            DisposeAsync().GetAwaiter().GetResult();
        }

        public async ValueTask DisposeAsync()
        {
            if (IsShareable || _disposed)
            {
                return;
            }
            
            // Cancelling first stops the retry loop, so the await below finishes instead of
            // waiting through further retries.
            CancellationSource?.Cancel();

            if (_connectionInitializer != null)
            {
                await _connectionInitializer.ConfigureAwait(false);
                
                // for this case connection task shouldn't be null 
                if (_connectionInitializer.Status == TaskStatus.RanToCompletion &&
                    ConnectionTask.Status == TaskStatus.RanToCompletion)
                {
                    // Reached only if the initializer ran to completion, which may follow either a
                    // connection or cancellation; a cancelled loop never sets ConnectionTask, so
                    // it is awaited only once it has completed.
                    var connection = await ConnectionTask.ConfigureAwait(false);
                
                    if (connection != null)
                    {
                        await connection.CloseAsync().ConfigureAwait(false);
                    }
                }

                _connectionInitializer.Dispose();
            }

            CancellationSource?.Dispose();
            _disposed = true;
        }
    }
}

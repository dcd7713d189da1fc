/*
 * Runs the client side of a named-pipe link to a provider, picked by a numeric connection id.
 * StartAsync builds the pipe through the factory, connects within a time limit and then starts a
 * background read loop. That loop passes each incoming message to the onReceived callback inside a
 * logging transaction. When the loop ends without being cancelled, it calls StopAsync itself,
 * which runs onStop and disposes the pipe. Writes from SendAsync take a one-slot semaphore, and
 * the connection state lives in the pipe and the cancellation source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Pipe;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    public class MessageBrokerNamedPipeConnection : IClientConnection
    {
        /// <summary>
        /// Default limit is 5 seconds; if a connect runs longer, StartAsync logs it, counts it and
        /// returns false.
        /// </summary>
        public TimeSpan PipeConnectionTimeOut { get; set; } = TimeSpan.FromSeconds(5);

        private INamedPipe _clientPipe;
        /// <summary>
        /// Replaced with a new instance at the end of every StopAsync, so each read loop only sees
        /// the token it captured when it started.
        /// </summary>
        private CancellationTokenSource _disconnectCts = new CancellationTokenSource();
        /// <summary>
        /// One slot, so at most one WriteMessageAsync runs at a time; reads do not take this
        /// semaphore.
        /// </summary>
        private readonly SemaphoreSlim _semaphorePipeWrite = new SemaphoreSlim(1, 1);

        private readonly INamedPipeFactory _namedPipeFactory;
        private readonly Func<ProtocolMessage, Task> _onReceived;
        private readonly Func<Task> _onStop;
        private readonly ILogContext _logContext;
        private bool _disposed;

        public MessageBrokerNamedPipeConnection(
            string topic,
            string connectionId,
            Func<ProtocolMessage, Task> onReceived,
            Func<Task> onStop,
            ILogContext logContext,
            INamedPipeFactory namedPipeFactory = null)
        {
            if (string.IsNullOrWhiteSpace(topic)) throw new ArgumentException("topic is null or whitespace.");
            // The id must parse as an int, for example "42" becomes 42, while "abc" or null throws
            // here before any field is set.
            if (!int.TryParse(connectionId, out int convertedConnectionId)) throw new ArgumentException("connectionId must be a int.");

            Topic = topic;
            ConnectionId = convertedConnectionId;

            // If no factory is passed in, a new NamedPipeFactory is created.
            _namedPipeFactory = namedPipeFactory ?? new NamedPipeFactory();
            _onReceived = onReceived ?? throw new ArgumentNullException(nameof(onReceived));
            _onStop = onStop ?? throw new ArgumentNullException(nameof(onStop));
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. With disposing true, a still-connected
        /// pipe is stopped synchronously, which also runs onStop, before the pipe and token source
        /// are disposed.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                if (IsConnected)
                {
                    StopAsync(CancellationToken.None).GetAwaiter().GetResult();
                }
                _clientPipe?.Dispose();
                if (_disconnectCts != null)
                {
                    _disconnectCts.Dispose();
                    _disconnectCts = null;
                }
            }
            _disposed = true;
        }

        public string Topic { get; }

        public int ConnectionId { get; }

        public bool IsConnected => _clientPipe?.IsConnected ?? false;

        public async Task<bool> StartAsync(CancellationToken cancellationToken)
        {
            // The pipe name comes from ConnectionId; a null name becomes an empty string.
            _clientPipe = _namedPipeFactory.CreateClient(NamedPipeNames.GetProviderPipeName(ConnectionId) ?? "");

            try
            {
                var connectTask = _clientPipe.ConnectAsync(cancellationToken);
                // Only a TimeoutException is handled below, so any other exception from
                // connecting, such as a cancellation, reaches the caller.
                await connectTask.TimeoutAfter(PipeConnectionTimeOut).ConfigureAwait(false);
                // The read loop is not awaited, so StartAsync returns true as soon as the connect
                // succeeds.
                ReadPipeAsync(_clientPipe).Forget();
            }
            catch (TimeoutException timeoutException)
            {
                _logContext.Log.Error($"[Provider connection] connectAsync timed out Topic={Topic} ConnectionId={ConnectionId} {timeoutException}");
                MessageBrokerMetricStore.Instance.IncrementMetric("ECTC", 1);
                return false;
            }
            return true;
        }

        private async Task ReadPipeAsync(INamedPipe pipe)
        {
            _logContext.Log.Information($"[Provider connection] listening Topic={Topic} ConnectionId={ConnectionId} IsConnected={_clientPipe.IsConnected}");
            // The token is captured once. StopAsync cancels the old source before replacing it, so
            // this loop still sees that cancellation.
            var disconnectToken = _disconnectCts.Token;
            while (pipe.IsConnected)
            {
                try
                {
                    disconnectToken.ThrowIfCancellationRequested();
                    var message = await pipe.ReadMessageAsync(disconnectToken).ConfigureAwait(false);
                    // A null read means the pipe is broken, so the loop exits and the self-stop
                    // below runs.
                    if (message == null)
                    {
                        _logContext.Log.Error($"[Provider connection] is broken (message=null) Topic={Topic} ConnectionId={ConnectionId} IsConnected={_clientPipe.IsConnected}");
                        MessageBrokerMetricStore.Instance.IncrementMetric("ECCB", 1);
                        break;
                    }
                    using (_logContext.Transaction.Start(message.TransactionId))
                    {
                        _logContext.Log.Information($"[Provider message] received Topic={Topic} ConnectionId={ConnectionId} MessageId={message.MessageId}");
                        // The callback is awaited before the next read, so messages are handed on
                        // one at a time and in order. If the callback throws, the error is logged
                        // and reading goes on.
                        await _onReceived(message).ConfigureAwait(false);
                        _logContext.Log.Information($"[Provider message] forwarded Topic={Topic} ConnectionId={ConnectionId} MessageId={message.MessageId}");
                    }
                }
                catch (OperationCanceledException)
                {
                    _logContext.Log.Information($"[Provider connection] listening cancelled Topic={Topic} ConnectionId={ConnectionId} IsConnected={_clientPipe.IsConnected}");
                    break;
                }
                catch (Exception exception)
                {
                    // Any other failure is logged and counted, and the loop keeps reading for as
                    // long as the pipe reports it is connected.
                    _logContext.Log.Error($"[Provider connection] failed receiving message Topic={Topic} ConnectionId={ConnectionId} IsConnected={_clientPipe.IsConnected} {exception}");
                    MessageBrokerMetricStore.Instance.IncrementMetric("ERMFC", 1);
                }
            }

            // After read
            if (!disconnectToken.IsCancellationRequested)
            {
                // Only reached when the loop ended for a reason other than StopAsync, such as a
                // null message or a disconnect, so onStop is not run a second time.
                await StopAsync(CancellationToken.None).ConfigureAwait(false);
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Cancels first so the read loop stops before the pipe is disposed. The read loop
            // calls StopAsync only when it ends without this cancellation.
            _disconnectCts.Cancel();

            try
            {
                _logContext.Log.Information($"[Provider connection] stopping Topic={Topic} ConnectionId={ConnectionId} IsConnected={_clientPipe.IsConnected}");
                // onStop is awaited before the pipe is disposed. If it throws, the finally block
                // still replaces the token source, but the pipe is left undisposed.
                await _onStop().ConfigureAwait(false);
                _clientPipe.Dispose();
                _logContext.Log.Information($"[Provider connection] stopped Topic={Topic} ConnectionId={ConnectionId} IsConnected={_clientPipe.IsConnected}");
            }
            finally
            {
                _disconnectCts.Dispose();
                // A fresh source lets a later StartAsync run a new read loop with a token that is
                // not already cancelled.
                _disconnectCts = new CancellationTokenSource();
            }
        }

        public async Task SendAsync(ProtocolMessage message, CancellationToken cancellationToken)
        {
            using (_logContext.Transaction.Start(message.TransactionId))
            {
                // Tracks whether WaitAsync succeeded, so a wait cancelled before entry does not
                // release a slot it never took.
                bool acquired = false;
                try
                {
                    await _semaphorePipeWrite.WaitAsync(cancellationToken).ConfigureAwait(false);
                    acquired = true;
                    await _clientPipe.WriteMessageAsync(message, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // A failed write is logged and counted, then rethrown so the caller sees it.
                    _logContext.Log.Error($"[Provider connection] failed forwarding message Topic={Topic} MessageId={message.MessageId} ConnectionId={ConnectionId} {exception}");
                    MessageBrokerMetricStore.Instance.IncrementMetric("ESMTC", 1);
                    throw;
                }
                finally
                {
                    if (acquired)
                    {
                        _semaphorePipeWrite.Release();
                    }
                }
            }
        }
    }
}

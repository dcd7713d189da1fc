/*
 * Connects this process to a named pipe server through a two-way pair of pipes and keeps that pair
 * alive. ConnectAsync opens the server's {ServerName}_ListenPipe as a client and sends a Ping
 * whose MessageId is the client name. It then hosts {ClientName}_ListenPipe and waits up to 3
 * seconds for the server to connect back. Calls such as PingAsync go out on the request pipe, and
 * ReceiveResponsesAsync reads their replies. Messages the server starts arrive on the listen pipe
 * and are served by ProcessRequestsAsync. When either loop ends with the connection down,
 * RestartAsync stops and restarts the client with growing delays.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Models;
using Polly;
using Polly.Timeout;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe
{
    public class NamedPipeClient : NamedPipeBase, IDisposable
    {
        /// <summary>
        /// Seconds each PingAsync or GetCloudConfigurationAsync call waits for its reply before
        /// SendRequestAsync throws TimeoutException.
        /// </summary>
        private int _timeoutInSeconds;
        private bool _disposed;
        /// <summary>
        /// Set under _restartLock by the lost-connection continuation and cleared by RestartAsync
        /// after every attempt. While it is set, a continuation returns instead of starting another
        /// restart.
        /// </summary>
        private bool _isRestarting;

        /// <summary>
        /// Token for the two listening loops. StopAsync cancels it and replaces it with a fresh
        /// one, so a later StartAsync begins with an uncanceled token.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Null until ConnectAsync succeeds and null again after StopAsync. PingAsync and
        /// GetCloudConfigurationAsync dereference it, so they need a started client.
        /// </summary>
        private NamedPipeConnection _connection;
        private readonly object _restartLock;

        protected readonly string ClientName;
        protected readonly string ServerName;
        /// <summary>
        /// Non-null while the client counts as running. StartAsync refuses to start a second time,
        /// and StopAsync returns early when this is null.
        /// </summary>
        private Task _listeningTask;

        public NamedPipeClient(string serverName, string clientName, IEnumerable<IMessageHandler> messageHandlers, ILogger logger = null, int timeoutInSeconds = 60)
            : base(messageHandlers, logger)
        {
            _timeoutInSeconds = timeoutInSeconds;
            _cts = new CancellationTokenSource();
            _restartLock = new object();
            ClientName = clientName;
            ServerName = serverName;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Connects, starts the two loops and ties stopping to cancellationToken, so canceling that
        /// token runs StopAsync. Cancellation while connecting is logged and swallowed, which
        /// leaves the client stopped. Other connect failures, such as UnauthorizedAccessException,
        /// reach the caller.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            if (_listeningTask != null)
            {
                throw new InvalidOperationException($"[NamedPipeClient: {ClientName}] The client is already running.");
            }

            try
            {
                await ConnectAsync(cancellationToken).ConfigureAwait(false);

                // Not awaited: the task runs as long as the loops do, and StopAsync awaits it.
                _listeningTask = StartListeningAsync(cancellationToken);

                // The loops use _cts.Token rather than this token, so this registration is what
                // passes the caller's cancellation on to them.
                cancellationToken.Register(() => StopAsync().GetAwaiter().GetResult());

                Logger?.Information($"[NamedPipeClient: {ClientName}] Started named pipe client to server: {ServerName} successfully.");
            }
            catch (OperationCanceledException)
            {
                Logger?.Information($"[NamedPipeClient: {ClientName}] Canceled starting named pipe client to server: {ServerName}.");
            }
        }

        private async Task ConnectAsync(CancellationToken cancellationToken)
        {
            Logger?.Information($"[NamedPipeClient: {ClientName}] Starting named pipe client with name: {ClientName}");

            NamedPipeClientStream requestStream = null;
            NamedPipeServerStream listenStream = null;
            try
            {
                // local machine instance only for now
                const string localMachine = ".";

                cancellationToken.ThrowIfCancellationRequested();

                // The server's listen pipe serves as this client's request pipe: requests go out
                // on it and their replies come back on it.
                requestStream = new NamedPipeClientStream(
                    localMachine,
                    $"{ServerName}_{ListenPipe}",
                    PipeDirection.InOut,
                    PipeOptions.Asynchronous
                );

                await requestStream.ConnectAsync(cancellationToken)
                                   .ConfigureAwait(false);

                // Replies on this stream are split into messages by the IsMessageComplete check in
                // ReadFromPipeAsync, which depends on the read mode set here.
                requestStream.ReadMode = Models.NamedPipe.TransmissionMode;
                Logger?.Information($"[NamedPipeClient: {ClientName}] Established connection on {ServerName}_{ListenPipe} from this client to Server: {ServerName}.");

                // The handshake carries ClientName as its MessageId, the same name the listen pipe
                // below is built from.
                var handshakeMessage = new Message
                {
                    MessageId = ClientName,
                    MessageType = MessageType.Ping,
                };

                var requestPipe = new Models.NamedPipe(requestStream);
                await WriteToPipeAsync(requestPipe, handshakeMessage, cancellationToken)
                            .ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // Created only after the Ping is written. The wait below uses a pessimistic
                // 3-second timeout: Polly stops waiting and throws TimeoutRejectedException even
                // though WaitForConnectionAsync gets the outer token instead of the policy's. The
                // catch below then disposes the stream that is still waiting.
                listenStream = BuildListenPipe();

                // If the server doesn't connect back within 3 seconds
                // we can determine we aren't authorized and throw an exception
                // On the other hand, if the server used to connect, but it 
                // later disconnected and didn't restablish that connection, we 
                // also need to throw an exception
                await Policy.TimeoutAsync(3, TimeoutStrategy.Pessimistic)
                        .ExecuteAsync(
                            _ => listenStream.WaitForConnectionAsync(cancellationToken),
                            cancellationToken
                        ).ConfigureAwait(false);

                Logger?.Information($"[NamedPipeClient: {ClientName}] Established connection on {ClientName}_{ListenPipe} from Server: {ServerName} to this client.");

                // Assigned only once both pipes are connected, so a failed connect sets no
                // connection.
                _connection = new NamedPipeConnection
                {
                    ConnectionId = ClientName,
                    RequestPipe = requestPipe,
                    ListenPipe = new Models.NamedPipe(listenStream),
                };
            }
            catch (OperationCanceledException)
            {
                // Each failure path disposes the streams it opened before rethrowing. The
                // single-instance listen pipe must be closed before another one with the same name
                // can be created.
                requestStream?.Dispose();
                listenStream?.Dispose();
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                Logger?.Error($"[NamedPipeClient: {ClientName}] Unauthorized to connect to Server: {ServerName} on {ServerName}_{ListenPipe}.");
                requestStream?.Dispose();
                throw;
            }
            catch (TimeoutRejectedException)
            {
                Logger?.Error($"[NamedPipeClient: {ClientName}] Timeout connecting on {ClientName}_{ListenPipe} from Server: {ServerName} to this client.");
                requestStream?.Dispose();
                listenStream?.Dispose();
                // A server that does not connect back within 3 seconds is reported as
                // UnauthorizedAccessException, the same type the catch above rethrows.
                throw new UnauthorizedAccessException($"[NamedPipeClient: {ClientName}] The Server: {ServerName} is not authorized to connect on {ClientName}_{ListenPipe}.");
            }
            catch (Exception ex)
            {
                Logger?.Error($"[NamedPipeClient: {ClientName}] Error connecting to the server: {ServerName}. {ex}");
                requestStream?.Dispose();
                listenStream?.Dispose();
                throw;
            }
        }

        // made virtual for unit test mocking purpose
        protected virtual NamedPipeServerStream BuildListenPipe()
        {
            // Allows a single instance, so only one connection, the server's, can exist on
            // {ClientName}_ListenPipe at a time.
            return new NamedPipeServerStream(
                $"{ClientName}_{ListenPipe}",
                PipeDirection.InOut,
                1, // Max allow 1 connection, no need to use 254 from the value: NamedPipeServerStream.MaxAllowedServerInstances
                 Models.NamedPipe.TransmissionMode,
                PipeOptions.Asynchronous
            );
        }

        /// <summary>
        /// Runs both loops. As soon as either ends, it checks whether the connection was lost and,
        /// if so, starts one restart.
        /// </summary>
        private async Task StartListeningAsync(CancellationToken cancellationToken)
        {
            // Returns after any task completed (= either task stopped) check for reason after that.
            await Task.WhenAny(
                ProcessRequestsAsync(_connection.ListenPipe, _cts.Token),
                ReceiveResponsesAsync(_connection.RequestPipe, _cts.Token)
            // Task continuation to ensure the connection is restarted
            // if the connection is lost (e.g. connection broken/pipe broken)
            ).ContinueWith(_ =>
            {
                // Do nothing if it's not because the connection is lost.
                if (_connection.IsConnected || _isRestarting)
                {
                    return;
                }

                // Testing the flag again under the lock means only the caller that sets it goes on
                // to restart.
                lock (_restartLock)
                {
                    if (_isRestarting)
                    {
                        return;
                    }

                    _isRestarting = true;

                    Logger?.Warning($"[NamedPipeClient: {ClientName}] Connection lost, restarting client...");

                    // RestartAsync is started, not awaited, so this continuation and
                    // _listeningTask can complete. The StopAsync inside RestartAsync awaits
                    // _listeningTask and would otherwise wait on itself.
                    RestartAsync(cancellationToken);
                }
            }, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Stops the named pipe client.
        /// </summary>
        public async Task StopAsync()
        {
            if (_listeningTask == null)
            {
                Logger?.Warning($"[NamedPipeClient: {ClientName}] The client is not running.");
                return;
            }

            Logger?.Information($"[NamedPipeClient: {ClientName}] Stopping the client {ClientName}...");

            // Canceling _cts ends both loops, and awaiting _listeningTask waits for them and for
            // their continuation.
            _cts.Cancel();
            try
            {
                await _listeningTask.ConfigureAwait(false);
            }
            catch (TaskCanceledException) { }
            finally
            {
                _listeningTask = null; // Mark the client as stopped
                _cts.Dispose();
                _cts = new CancellationTokenSource(); // Reset for future use
                if (_connection != null)
                {
                    _connection.Dispose();
                    _connection = null;
                }

                Logger?.Information($"[NamedPipeClient: {ClientName}] The client {ClientName} has been stopped.");
            }
        }

        public async Task<string> PingAsync(Message message)
        {
            // The source cancels after _timeoutInSeconds seconds, 60 by default, and
            // SendRequestAsync turns that into TimeoutException. A client that has not started
            // fails here because _connection is null.
            var response = await SendRequestAsync(
                                _connection.RequestPipe,
                                message,
                                new CancellationTokenSource(TimeSpan.FromSeconds(_timeoutInSeconds)).Token)
                                .ConfigureAwait(false);
            // Only the reply's Text is returned; its other fields are dropped.
            return response.Text;
        }

        public async Task<Message> GetCloudConfigurationAsync(Message message)
        {
            // Both the MessageType and the oneof payload that is set must be
            // GetCloudConfiguration. A mismatch throws before anything is written to the pipe.
            if (message.MessageType != MessageType.GetCloudConfiguration
                || message.PayloadCase != Message.PayloadOneofCase.GetCloudConfiguration)
            {
                throw new InvalidOperationException("Invalid message type or payload.");
            }

            var response = await SendRequestAsync(
                _connection.RequestPipe,
                message,
                new CancellationTokenSource(TimeSpan.FromSeconds(_timeoutInSeconds)).Token).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Repeats StopAsync then StartAsync until an attempt completes without throwing, or until
        /// cancellationToken, the one given to StartAsync, is canceled.
        /// </summary>
        private async Task RestartAsync(CancellationToken cancellationToken)
        {
            await Policy
                .Handle<Exception>()
                .WaitAndRetryForeverAsync(
                    retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                    (exception, retryAttempt, timespan) =>
                    {
                        Logger?.Warning($"[NamedPipeClient: {ClientName}] Error restarting client for the {retryAttempt} time: {exception}. Retrying in {timespan}.");
                    }
                )
                .ExecuteAsync(
                    async _ =>
                    {
                        try
                        {
                            await StopAsync().ConfigureAwait(false);
                            // StartAsync swallows OperationCanceledException, so an attempt
                            // canceled while connecting counts as completed and ends the retrying.
                            await StartAsync(cancellationToken).ConfigureAwait(false);
                        }
                        finally
                        {
                            // Cleared after each attempt, whether it succeeded or threw.
                            lock (_restartLock)
                            {
                                _isRestarting = false;
                            }
                        }
                    },
                    cancellationToken
                ).ConfigureAwait(false);
        }

        /// <summary>
        /// Repeated calls do nothing after the first because of _disposed. Only the disposing path
        /// touches managed objects: it stops a running client synchronously, then disposes the
        /// connection and token source. From the finalizer only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_listeningTask != null)
                {
                    // Dispose must be executed synchronously
                    StopAsync().GetAwaiter().GetResult();
                }

                _connection?.Dispose();
                _connection = null;

                _cts?.Dispose();
                _cts = null;
            }

            _disposed = true;
        }

        ~NamedPipeClient() => Dispose(false);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    /// <summary>
    /// Owns one ClientWebSocket at a time and replaces it on reconnect. State moves Created,
    /// Connecting, Connected, back to Connecting while reconnecting, then Closing and Closed. State
    /// and _socket change together under _stateLock. Once _disconnectCts is cancelled, this
    /// instance cannot connect again.
    /// </summary>
    internal sealed class WebSocketTransport : ISignalBusTransport, IDisposable
    {
        private readonly int _connectionId;

        private readonly Uri _uri;
        private readonly Func<WebSocketMessage, Task> _onReceived;

        private readonly TimeSpan _keepAlive;
        private readonly TimeSpan _reconnectExtraJitter;

        private readonly TransportProcessor _processor;

        private readonly object _stateLock = new object();
        private readonly CancellationTokenSource _disconnectCts = new CancellationTokenSource();

        /// <summary>
        /// One 16384-byte receive buffer serves every receive pump this instance starts.
        /// </summary>
        private readonly byte[] _receiveBuffer = new byte[16384];

        private Func<IEnumerable<KeyValuePair<string, string>>> _headerProvider;
        private ClientWebSocket _socket;
        private TransportState _internalState = TransportState.Created;

        public WebSocketTransport(Uri uri, TimeSpan keepAlive, TimeSpan reconnectExtraJitter, Func<WebSocketMessage, Task> onReceived, int connectionId)
        {
            _keepAlive = keepAlive;
            _reconnectExtraJitter = reconnectExtraJitter;
            _uri = uri;
            _onReceived = onReceived;
            _connectionId = connectionId;
            _processor = new TransportProcessor(this, _connectionId);
        }

        #region Proeprties

        public event EventHandler<ReconnectEventArgs> Reconnecting;

        public event EventHandler Closed;

        public event EventHandler<ErrorEventArgs> Error;

        public TransportState State => _internalState;

        #endregion

        public Task ConnectAsync(IEnumerable<KeyValuePair<string, string>> headers, CancellationToken cancel)
        {
            // A fixed header set is wrapped in a provider so the first connect and reconnects
            // share one code path.
            return ConnectAsync(() => headers, cancel);
        }

        public Task ConnectAsync(Func<IEnumerable<KeyValuePair<string, string>>> headerProvider, CancellationToken cancel)
        {
            // Close and Abort cancel this source, so a closed transport rejects any further
            // connect.
            if (_disconnectCts.IsCancellationRequested)
            {
                throw new InvalidOperationException("Transport has already been disconnected.");
            }

            lock (_stateLock)
            {
                // Only the first connect comes through here; reconnects set the state themselves.
                if (State != TransportState.Created)
                {
                    throw new InvalidOperationException("Connect has already been called on the transport.");
                }

                _internalState = TransportState.Connecting;
            }

            // Kept so every reconnect attempt calls the provider again and sends the current
            // header values.
            _headerProvider = headerProvider;

            var task = ConnectAsyncCore(cancel);
            // The processor starts only once the connect task has finished; cancelling the token
            // before then stops Start from being scheduled.
            task.ContinueWith((_, proc) => ((TransportProcessor)proc).Start(), _processor, cancel);

            return task;
        }

        /// <summary>
        /// Used for the first connect and for each retry in Reconnect. A socket opened after Close
        /// or Abort began is discarded rather than published.
        /// </summary>
        private async Task ConnectAsyncCore(CancellationToken cancel)
        {
            var socket = await ConnectSocketInternalAsync(cancel).ConfigureAwait(false);

            var transportClosing = false;
            lock (_stateLock)
            {
                cancel.ThrowIfCancellationRequested();
                // Close may have run during the await above; publishing the socket then would
                // leave a live connection on a closed transport.
                if (_internalState == TransportState.Closing || _internalState == TransportState.Closed)
                {
                    // keep the stateLock region as small as possible
                    transportClosing = true;
                }
                else
                {
                    // Assign the socket and set the state with the _stateLock held
                    _socket = socket;
                    _internalState = TransportState.Connected;
                }
            } // End lock region
            if (transportClosing)
            {
                // if the transport is closing, close the socket we just opened without setting field values
                ClientEventSource.Log.Activity("Transport closed while connect was in progress, aborting our orphaned socket.", _connectionId);
                // we don't need to be graceful, we just want to close the socket
                socket.Abort();
                socket.Dispose();
            }
            else
            {
                // Process socket (restart our receive pump) only for the 'happy path'
                // We don't want to kick off spurious work if the transport is closed
                // The process pump will exit when the transport is closed
                ProcessSocketAsync(socket).Forget();
                ClientEventSource.Log.Activity("Transport has been connected.", _connectionId);
            }
        }
        /// <summary>
        /// A new ClientWebSocket is made for every attempt, since one instance cannot be connected
        /// twice. Each attempt is bounded to 60 seconds on top of the caller's token.
        /// </summary>
        private async Task<ClientWebSocket> ConnectSocketInternalAsync(CancellationToken cancel)
        {
            cancel.ThrowIfCancellationRequested();

            var socket = new ClientWebSocket();
            try
            {
                using (var withTimeout = cancel.LinkTimeout(TimeSpan.FromSeconds(60)))
                {
                    AddHeaders(socket, _headerProvider);
                    SetOptions(socket);

                    await socket.ConnectAsync(_uri, withTimeout.Token).ConfigureAwait(false);
                    return socket;
                }
            }
            catch (Exception e)
            {
                ClientEventSource.Log.Error($"Exception encountered during socket connect: {e}", operationId: _connectionId);
                // A failed attempt disposes its own socket; no field refers to it yet.
                socket.Dispose();
                throw;
            }
        }

        private static void AddHeaders(ClientWebSocket socket, Func<IEnumerable<KeyValuePair<string, string>>> headerProvider)
        {
            // A null provider, or one that returns null, means no extra headers.
            var headers = headerProvider?.Invoke() ?? Enumerable.Empty<KeyValuePair<string, string>>();
            foreach (var header in headers)
            {
                socket.Options.SetRequestHeader(header.Key, header.Value);
            }
        }

        /// <summary>
        /// ClientWebSocket options must be set before ConnectAsync; they cannot be changed once
        /// connecting starts.
        /// </summary>
        private void SetOptions(ClientWebSocket socket)
        {
            socket.Options.KeepAliveInterval = _keepAlive;
            socket.Options.UseDefaultCredentials = false;
        }

        /// <summary>
        /// Receive pump for one socket. It stops when the socket leaves Open, the transport leaves
        /// Connected, or the transport is closed, so a pump on a socket being replaced exits at its
        /// next check.
        /// </summary>
        private async Task ProcessSocketAsync(WebSocket socket)
        {
            while (socket.State == WebSocketState.Open && State == TransportState.Connected && !_disconnectCts.IsCancellationRequested)
            {
                // keep this as a local
                var message = WebSocketMessage.Empty;
                // Declared outside the try so the catch blocks can log its transaction id and
                // dispose it.
                try
                {
                    message = await WebSocketMessageHandler.ReadMessage(socket, _receiveBuffer, _connectionId, _disconnectCts.Token)
                        .ConfigureAwait(false);

                    ClientEventSource.Log.TransportMessageReceive(message.TransactionId, _connectionId,
                        (int)message.MessageType);

                    // A close from the remote side closes the whole transport instead of
                    // reconnecting.
                    if (message == WebSocketMessage.Close)
                    {
                        await CloseAsync(CancellationToken.None).ConfigureAwait(false);
                        return;
                    }

                    // if this message isn't the singleton empty message,
                    // we should pass it off to the transportCallback
                    if (message != WebSocketMessage.Empty)
                    {
                        var txId = message.TransactionId;
                        ClientEventSource.Log.TransportCallbackStart(txId);
                        // The next read starts only after this callback completes, so a slow
                        // handler delays every later receive on this socket.
                        await _onReceived(message).ConfigureAwait(false);
                        ClientEventSource.Log.TransportCallbackStop(txId);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation comes from Close or Abort, so the pump exits without
                    // reconnecting.
                    ClientEventSource.Log.Activity("Socket processing canceled.", operationId: _connectionId);
                    return;
                }
                catch (WebSocketException wse)
                {
                    // A socket-level failure counts as a lost connection: report it, start a
                    // reconnect and leave this pump, since a successful reconnect starts its own
                    // pump.
                    ClientEventSource.Log.TransportReceiveError(wse, message.TransactionId, _connectionId);
                    message.Dispose();
                    OnError(wse);
                    Reconnect("WebSocketException while processing").Forget();
                    return;
                }
                catch (Exception e)
                {
                    // Any other failure is reported and the loop reads again from the same socket.
                    ClientEventSource.Log.TransportReceiveError(e, message.TransactionId, _connectionId);
                    message.Dispose();
                    OnError(e);
                }
            }

            // The socket state was not open or we expected to be connected and we weren't.
            if (State == TransportState.Connected && !_disconnectCts.IsCancellationRequested)
            {
                // Leaving the loop while still Connected and not closed means the socket dropped
                // by itself; Connecting, Closing and Closed are left to whoever set them.
                Reconnect("Socket was unexpectedly closed.").Forget();
            }
        }

        private void OnError(Exception ex)
        {
            Error?.Invoke(this, new ErrorEventArgs(ex));
        }

        /// <summary>
        /// Drops the current socket and retries ConnectAsyncCore with exponential backoff from 1
        /// second up to 5 minutes, until it succeeds or the transport is closed.
        /// </summary>
        private async Task Reconnect(string reason)
        {
            try
            {
                // Don't attempt to reconnect if the transport was closed
                if (_disconnectCts.IsCancellationRequested)
                {
                    return;
                }

                ClientEventSource.Log.TransportReconnectStart(reason, _connectionId);

                // First make sure to clean up the socket
                ClientWebSocket socket;
                lock (_stateLock)
                {
                    // after acquiring the lock again, if the transport state has been set to closed,
                    // do not reconnect as the transport is shutting down
                    if (_internalState != TransportState.Connected)
                    {
                        ClientEventSource.Log.TransportReconnectStop("Transport closing, skipping reconnect.", _connectionId);
                        return;
                    }

                    // Only a caller that finds Connected gets here, so concurrent calls start at
                    // most one reconnect.
                    socket = _socket;

                    // Set the state to connecting with the _stateLock held (so that a state check + assignment are atomic)
                    _internalState = TransportState.Connecting;
                    // While _socket is null, SendDataAsync throws InvalidState until a new socket
                    // is published.
                    _socket = null;
                } // End lock region

                try
                {
                    // The old socket is aborted outside the lock; a failure here must not stop the
                    // reconnect.
                    socket?.Abort();
                    socket?.Dispose();
                }
                catch (Exception e)
                {
                    ClientEventSource.Log.Error($"Reconnect: Exception encountered while aborting the socket: {e}", operationId: _connectionId);
                }

                OnReconnecting(reason, ReconnectEventArgs.ReconnectStatus.Started);
                // Close and Abort cancel _disconnectCts to end this retry loop.
                await Retry
                    .OnTransient(new DefaultTransientErrorDetector())
                    .Indefinitely()
                    .IntervalOf(TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(5))
                    .ExtraJitter(_reconnectExtraJitter)
                    .Exponential(ConnectAsyncCore, _disconnectCts.Token)
                    .ConfigureAwait(false);

                // Resume is called only after a new socket is in place.
                _processor.Resume();
                ClientEventSource.Log.TransportReconnectStop("Success", _connectionId);
                OnReconnecting(reason, ReconnectEventArgs.ReconnectStatus.Completed);
            }
            catch (TaskCanceledException)
            {
                ClientEventSource.Log.TransportReconnectStop("Canceled due to close.", _connectionId);
            }
        }

        private void OnReconnecting(string reason, ReconnectEventArgs.ReconnectStatus status)
        {
            Reconnecting?.Invoke(this, new ReconnectEventArgs(reason, status));
        }

        #region Transport Interface Implementation

        public Task SendMessage(ProtocolMessage message)
        {
            return _processor.Send(message, _disconnectCts.Token);
        }

        public async Task SendDataAsync(ArraySegment<byte> data)
        {
            // Read once so a Reconnect or Close clearing the field cannot change the socket in the
            // middle of this send; null means connecting or closed.
            var socket = _socket;
            if (socket == null)
            {
                // this is to match the existing (effective) contract of RawSend; we are
                // throwing an exception if we are not connected at the time of send
                // (this should only occur if something internal is wrong)
                throw new WebSocketException(WebSocketError.InvalidState);
            }

            ClientEventSource.Log.TransportSendStart(_connectionId, data.Count);
            await socket
                .SendAsync(data, WebSocketMessageType.Binary, true, _disconnectCts.Token)
                .ConfigureAwait(false);
            ClientEventSource.Log.TransportSendStop(_connectionId);
        }

        /// <summary>
        /// Closes the Transport without waiting for anything, kills whatever connection is in use.
        /// </summary>
        public void Abort()
        {
            // Sets Closed whatever the current state, so an in-flight connect discards its socket
            // and the pump and Reconnect stop.
            ClientEventSource.Log.TransportAbortInititiated(_connectionId);
            WebSocket socket;
            lock (_stateLock)
            {
                _internalState = TransportState.Closed;
                socket = _socket;
                _socket = null;
            } // End lock region

            // Clean up any incomplete sends, to unblock anyone waiting on Completed
            _processor.Abort();
            socket?.Abort();
            // Cancelling ends the receive pump, any reconnect retry and sends in flight.
            _disconnectCts.Cancel();
            OnClose();
        }

        /// <summary>
        /// Closes the Transport gracefully by sending a Close frame to the server/client and closing down the respective receiving and sending
        /// streams.
        /// Use this method to gracefully close connections which allow sending/receiving data, if the connection is broken
        /// or the transport isn't connected, this method will do an abortive close.
        /// </summary>
        /// <param name="cancel"></param>
        /// <returns></returns>
        public async Task CloseAsync(CancellationToken cancel)
        {
            ClientEventSource.Log.TransportCloseInititiated(_connectionId);

            WebSocket socket;
            lock (_stateLock)
            {
                // Only the first close goes on; later calls return at once without raising Closed
                // again.
                if (State == TransportState.Closing || State == TransportState.Closed)
                {
                    return;
                }

                // This tells the Read/Write loop that we're shutting down. It's OK if the read case is en-route
                _internalState = TransportState.Closing;
                socket = _socket;
            } // End lock region.

            // If we are somehow closing when the socket is already closed, we'll just early return.
            // This shouldn't happen during expected operation.
            if (socket == null || socket.State == WebSocketState.Closed || socket.State == WebSocketState.Aborted)
            {
                // This path is also taken while a reconnect is between sockets, since _socket is
                // null then.
                ClientEventSource.Log.Activity("Socket is already closed.", _connectionId);
                lock (_stateLock)
                {
                    _internalState = TransportState.Closed;
                }

                // Clean up any incomplete sends, to unblock anyone waiting on Completed
                _processor.Abort();
                _disconnectCts.Cancel();
                OnClose();
                return;
            }

            try
            {
                // Before closing the socket, we need to flush together the processor Messaging channel so as not to prematurely close the socket.
                // flushing our messages can only complete when they are all sent (or exceptions) on the processor
                ClientEventSource.Log.TransportFlushStart(_connectionId);
                _processor.Stop();
                await _processor.Completed.ConfigureAwait(false);
                ClientEventSource.Log.TransportFlushStop(_connectionId);

                // The close handshake is bounded to 30 seconds; a timeout or error goes to the
                // catch, which aborts instead.
                await socket
                    .CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancel)
                    .TimeoutAfter(TimeSpan.FromSeconds(30))
                    .ConfigureAwait(false);

                ClientEventSource.Log.Activity("Transport has closed the WebSocket gracefully.", _connectionId);
            }
            catch (Exception e)
            {
                ClientEventSource.Log.Error($"Error encountered during close: {e}", operationId: _connectionId);
                socket.Abort();
            }
            finally
            {
                lock (_stateLock)
                {
                    // Published before cancelling, so work woken by the cancel sees Closed and no
                    // socket.
                    _internalState = TransportState.Closed;
                    _socket = null;
                }

                try
                {
                    _disconnectCts.Cancel();
                }
                finally
                {
                    // do not try to cancel and dispose the CancellationTokenSource in an
                    // exception path; this is doubling down on danger
                    // we have released the lock, so nothing can use it except WebSocket
                    // and CancellationTokenSource synchronization
                    socket.Dispose();
                }
            }

            // Raised after the socket has been disposed.
            OnClose();
        }

        private void OnClose()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        public void Dispose()
        {
            _processor.Dispose();
            _socket?.Dispose();
            _disconnectCts.Dispose();
        }
    }
}

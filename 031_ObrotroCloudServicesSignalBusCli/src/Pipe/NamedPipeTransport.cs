/*
 * Connects a client to the message broker over named pipes and keeps that connection alive.
 * Connecting writes a registration message on the broker's well-known pipe, then waits on a
 * private server pipe, named from the connection id, for the other side to connect back; that
 * private pipe carries all later traffic. A background loop reads incoming messages and hands each
 * to the supplied callback, and if the pipe drops while still connected it starts an indefinite
 * retrying reconnect. State and the current pipe change only under one lock, and one cancellation
 * source ends reading and reconnecting once the transport is closed or aborted.
 */
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Transport;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Pipe
{
    /// <summary>
    /// SignalBus transport implementation over named pipes. NamedPipeTransport will attempt to connect to a single named
    /// pipe topic. The broker will then spawn a private named pipe server stream to process requests from the connected client
    /// </summary>
    public class NamedPipeTransport : ISignalBusTransport
    {
        /// <summary>
        /// Bounds each connection attempt, covering the broker connect, the registration write and
        /// the connect-back. When it expires, the attempt is retried after the 10-second pause.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeOut = TimeSpan.FromSeconds(15);
        private readonly string _topic;
        private readonly int _connectionId;
        private readonly TransportProcessor _processor;
        private PipeStream _messagePipe;
        private readonly TimeSpan _reconnectExtraJitter;
        private readonly IListenStreamFactory _listenStreamFactory;

        public event EventHandler<ReconnectEventArgs> Reconnecting;
        public event EventHandler Closed;
        public event EventHandler<ErrorEventArgs> Error;

        public TransportState State { get; private set; }

        /// <summary>
        /// Guards State and _messagePipe so that connect, reconnect, close and abort always see a
        /// consistent pair.
        /// </summary>
        private readonly object _stateLock = new object();
        /// <summary>
        /// Cancelled by Close or Abort and never reset. After that, ConnectAsync throws, the read
        /// loop exits and any reconnect stops.
        /// </summary>
        private readonly CancellationTokenSource _disconnectCts = new CancellationTokenSource();
        private readonly Func<ProtocolMessage, Task> _onReceived;
        /// <summary>
        /// Captured once by ConnectAsync and sent with every registration, including those made on
        /// reconnect. It stays empty if the header provider throws on first use.
        /// </summary>
        private Dictionary<string, string> _messageHeaders = new Dictionary<string, string>();

        public NamedPipeTransport(string topic, int connectionId, TimeSpan reconnectExtraJitter, Func<ProtocolMessage, Task> onReceived, IListenStreamFactory listenStreamFactory = null)
        {
            _topic = topic;
            _connectionId = connectionId;
            _reconnectExtraJitter = reconnectExtraJitter;
            _processor = new TransportProcessor(this, _connectionId);
            _onReceived = onReceived ?? throw new ArgumentNullException(nameof(onReceived));
            _listenStreamFactory = listenStreamFactory ?? new UnsecuredListenStreamFactory();
        }

        /// <summary>
        /// Releases the processor, pipe and cancellation source without cancelling the token or
        /// raising Closed.
        /// </summary>
        public void Dispose()
        {
            _processor.Dispose();
            _messagePipe?.Dispose();
            _disconnectCts.Dispose();
        }

        /// <summary>
        /// Connects the pipe transport
        /// </summary>
        /// <param name="headerProvider">Header provider to pass to underlying transport</param>
        /// <param name="cancellationToken">A cancellation token used to cancel</param>
        public async Task ConnectAsync(Func<IEnumerable<KeyValuePair<string, string>>> headerProvider, CancellationToken cancellationToken)
        {
            if (_disconnectCts.IsCancellationRequested)
            {
                throw new InvalidOperationException($"Transport has already been disconnected.");
            }

            // Connect is allowed only once, from Created. The check and the move to Connecting
            // happen under the lock, so two concurrent calls cannot both pass.
            lock (_stateLock)
            {
                if (State != TransportState.Created)
                {
                    throw new InvalidOperationException($"Connect has already been called on the transport.");
                }

                State = TransportState.Connecting;
            }

            // A failing header provider is logged rather than thrown, and the connection proceeds
            // with the headers held before.
            try
            {
                _messageHeaders = headerProvider().ToDictionary(k => k.Key, v => v.Value);
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.Error($"Error getting headers: {ex}", string.Empty, _connectionId);
            }

            await ConnectAsyncCore(cancellationToken).ConfigureAwait(true);
            // The processor is started only after the pipe is connected, and never if
            // ConnectAsyncCore throws.
            await Task.Run(_processor.Start, cancellationToken);
        }

        /// <summary>
        /// Core connect method that assigns the underlying transport to physical layer and starts sending and receiving
        /// </summary>
        private async Task ConnectAsyncCore(CancellationToken cancel)
        {
            // May return null when the attempt loop ended because the state left Connecting or the
            // caller cancelled.
            var pipe = await ConnectPipeInternalAsync(cancel).ConfigureAwait(false);
            var disposeOrphan = false;

            // Close or Abort may have run while this was connecting. In that case the new pipe is
            // not installed and is disposed below, so the transport is not reopened.
            lock (_stateLock)
            {
                cancel.ThrowIfCancellationRequested();

                if (State == TransportState.Closing || State == TransportState.Closed)
                {
                    disposeOrphan = true;
                }
                else
                {
                    _messagePipe = pipe;
                    State = TransportState.Connected;
                }
            }

            if (disposeOrphan)
            {
                ClientEventSource.Log.Activity(
                    "Transport closed while connect was in progress, aborting our orphaned named pipe.",
                    _connectionId);
                pipe?.Dispose();
            }
            else
            {
                // The read loop is started without being awaited.
                ListenOnPipeAsync().Forget();
                ClientEventSource.Log.Activity("Transport has been connected.", _connectionId);
            }
        }

        private async Task<PipeStream> ConnectPipeInternalAsync(CancellationToken cancellationToken)
        {
            //Establish a client connection to the named pipe defined in the topic and wireup event handlers.

            PipeStream stream = null;

            // Keeps trying only while the state stays Connecting, so a Close or Abort during
            // connect ends the loop with a null result.
            while (State == TransportState.Connecting)
            {
                cancellationToken.ThrowIfCancellationRequested();
                ClientEventSource.Log.Activity($"Starting client connection for : {_topic}.", _connectionId);

                NamedPipeClientStream pipe = null;
                PipeStream tempStream = null;

                //we need to timeout in the event the pipe host process isn't running.
                using (CancellationTokenSource timeoutCts = new CancellationTokenSource(ConnectionTimeOut))
                {
                    // Linking the caller's token with the 15-second timeout lets either one end
                    // the attempt. Further on, the caller's token alone tells which of the two
                    // fired.
                    using (var timeoutAndCancelToken =
                        CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token))
                    {
                        try
                        {
                            pipe = new NamedPipeClientStream(".", NamedPipeNames.MessageBrokerPipeName ?? string.Empty, PipeDirection.InOut, PipeOptions.Asynchronous);
                            timeoutAndCancelToken.Token.ThrowIfCancellationRequested();

                            await pipe.ConnectAsync(timeoutAndCancelToken.Token).ConfigureAwait(false);

                            pipe.ReadMode = PipeStreamExtensions.TransmissionMode;

                            ClientEventSource.Log.Activity($"Connected to {NamedPipeNames.MessageBrokerPipeName} for: {_topic}.", _connectionId);

                            var message = new ProtocolMessage
                            {
                                MessageId = _connectionId.ToString(),
                                TransactionId = Guid.NewGuid().ToString(),
                                Namespace = _topic,
                                Headers = _messageHeaders
                            };

                            // The private server pipe is created before the registration is
                            // written, so it exists before anything can connect to it. The
                            // registration's MessageId carries the connection id that the pipe
                            // name is built from.
                            tempStream = _listenStreamFactory.Create(NamedPipeNames.GetProviderPipeName(_connectionId));

                            await pipe.WriteMessageAsync(message, timeoutAndCancelToken.Token).ConfigureAwait(false);

                            timeoutAndCancelToken.Token.ThrowIfCancellationRequested();

                            // Once the other side connects to the private pipe, that pipe becomes
                            // the message pipe; the broker pipe is not the one returned.
                            await ((NamedPipeServerStream)tempStream).WaitForConnectionAsync(timeoutAndCancelToken.Token).ConfigureAwait(false);

                            tempStream.ReadMode = PipeStreamExtensions.TransmissionMode;

                            stream = tempStream;

                            break;
                        }

                        catch (UnauthorizedAccessException)
                        {
                            ClientEventSource.Log.Error("Unauthorized connecting to the message broker.", string.Empty, _connectionId);
                            tempStream?.Dispose();

                        }
                        catch (OperationCanceledException)
                        {
                            ClientEventSource.Log.Error("Transport listening cancelled", string.Empty, _connectionId);
                            tempStream?.Dispose();

                            // A timeout also lands in this catch. Only cancellation of the
                            // caller's token stops the loop; otherwise the attempt is retried
                            // after the pause.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ClientEventSource.Log.Error($"Error connecting to the message broker for : {_topic}. {ex}", string.Empty, _connectionId);
                            tempStream?.Dispose();
                        }

                        finally
                        {
                            // The broker client pipe is disposed only when the attempt failed.
                            if (stream == null)
                            {
                                pipe?.Dispose();
                            }
                        }
                    }
                }

                //else attempt to create new connection every 10 seconds
                await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken).ConfigureAwait(false);
            }

            return stream;
        }

        /// <summary>
        /// Reads messages one at a time and awaits the callback for each before reading the next,
        /// so a slow handler holds up the pipe. Read and handler exceptions raise Error but keep
        /// the loop going. A null read, meaning end of stream or a cancelled read, ends the loop.
        /// </summary>
        private async Task ListenOnPipeAsync()
        {
            ProtocolMessage message = null;
            while (!_disconnectCts.IsCancellationRequested && (_messagePipe?.IsConnected ?? false))
            {
                try
                {
                    _disconnectCts.Token.ThrowIfCancellationRequested();

                    message = await _messagePipe.ReadMessageAsync(_disconnectCts.Token).ConfigureAwait(false);

                    if (message == null)
                    {
                        break;
                    }

                    _disconnectCts.Token.ThrowIfCancellationRequested();

                    await _onReceived(message).ConfigureAwait(false);
                }
                catch (OperationCanceledException ex)
                {
                    // Cancellation from Close or Abort ends the loop quietly with no reconnect;
                    // any other cancellation is reported and reading continues.
                    if (_disconnectCts.IsCancellationRequested)
                    {
                        ClientEventSource.Log.Activity($"Pipe processing canceled.", _connectionId);
                        return;
                    }

                    OnError(ex);
                }
                catch (Exception ex)
                {
                    ClientEventSource.Log.TransportReceiveError(ex, message?.TransactionId, _connectionId);

                    OnError(ex);
                }

                message = null; //be helpful to the GC
            }

            // A reconnect starts only on an unexpected end, with the transport still Connected and
            // not being closed. The reconnect runs without being awaited.
            if (State == TransportState.Connected && !_disconnectCts.IsCancellationRequested)
            {
                Reconnect("named pipe was unexpectedly closed.").Forget();
            }
        }

        private async Task Reconnect(string reason)
        {
            try
            {
                if (_disconnectCts.IsCancellationRequested)
                {
                    return;
                }

                ClientEventSource.Log.TransportReconnectStart(reason, _connectionId);

                PipeStream lastPipe;

                // Checking Connected and moving to Connecting under the lock lets at most one
                // reconnect proceed at a time, and none after Close or Abort.
                lock (_stateLock)
                {
                    if (State != TransportState.Connected)
                    {
                        ClientEventSource.Log.TransportReconnectStop("Transport closing, skipping reconnect.", _connectionId);
                        return;
                    }

                    lastPipe = _messagePipe;
                    State = TransportState.Connecting;
                    _messagePipe = null;
                }

                try
                {
                    // The old pipe is disposed outside the lock. A failure there is logged and
                    // does not stop the reconnect.
                    lastPipe?.Dispose();
                }
                catch (Exception ex)
                {
                    ClientEventSource.Log.Error($"Reconnect: Exception encountered while aborting the named pipe: {ex}", null, _connectionId);
                }

                OnReconnecting(reason, ReconnectEventArgs.ReconnectStatus.Started);


                // Attempt to reconnect indefinitely. We can only leave this loop in three conditions:
                //     1) We're able to successfully reconnect
                //     2) The user calls Close or Abort, causing cancellationToken to be cancelled
                //     3) They user calls Close or Abort and we're in the process of connecting. In this scenario, we'll
                //         successfully reconnect but when we call ConnectAsyncCore it will see that disconnectCts has 
                //         been cancelled and will abort the connect.

                await Retry.OnTransient(new DefaultTransientErrorDetector())
                .Indefinitely()
                .IntervalOf(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10))
                .ExtraJitter(_reconnectExtraJitter)
                .Exponential(ConnectAsyncCore, _disconnectCts.Token)
                .ConfigureAwait(false);

                // Reached only after ConnectAsyncCore succeeded under the retry policy, which
                // waits between 1 and 10 seconds with growing intervals plus the configured
                // jitter. The processor is resumed before Completed is reported.
                _processor.Resume();

                ClientEventSource.Log.TransportReconnectStop("Success", _connectionId);

                OnReconnecting(reason, ReconnectEventArgs.ReconnectStatus.Completed);
            }
            catch (TaskCanceledException)
            {
                // Cancellation of the disconnect token during the retry ends up here and ends the
                // reconnect without an Error event.
                ClientEventSource.Log.TransportReconnectStop("Canceled due to close.", _connectionId);
            }
        }

        private void OnError(Exception ex)
        {
            Error?.Invoke(this, new ErrorEventArgs(ex));
        }

        private void OnReconnecting(string reason, ReconnectEventArgs.ReconnectStatus status)
        {
            Reconnecting?.Invoke(this, new ReconnectEventArgs(reason, status));
        }

        /// <summary>
        /// Sends go through the processor, not straight to the pipe, and are passed the disconnect
        /// token.
        /// </summary>
        public Task SendMessage(ProtocolMessage message)
        {
            return _processor.Send(message, _disconnectCts.Token);
        }

        public async Task SendDataAsync(ArraySegment<byte> data)
        {
            ClientEventSource.Log.TransportSendStart(_connectionId, data.Count);

            // The bytes hold a protobuf message without a length prefix. It is decoded back into a
            // ProtocolMessage so that WriteMessageAsync can write it with its prefix on the
            // current pipe; the write ignores cancellation.
            var deserializedMessage = ProtoBuf.Serializer.Deserialize<ProtocolMessage>(new MemoryStream(data.ToArray()));

            await _messagePipe.WriteMessageAsync(deserializedMessage, CancellationToken.None).ConfigureAwait(false);

            ClientEventSource.Log.TransportSendStop(_connectionId);
        }

        public void Abort()
        {
            // Stops at once, without flushing. Unlike CloseAsync, it neither checks the current
            // state nor waits for queued sends.
            ClientEventSource.Log.TransportAbortInititiated(_connectionId);

            PipeStream pipe;
            lock (_stateLock)
            {
                State = TransportState.Closed;
                pipe = _messagePipe;
                _messagePipe = null;
            }

            _processor.Abort();

            pipe?.Dispose();

            // The token is cancelled after the pipe is gone, so the read loop and any reconnect
            // stop rather than start over.
            _disconnectCts.Cancel();

            OnClose();
        }

        public async Task CloseAsync(CancellationToken cancel)
        {
            ClientEventSource.Log.TransportCloseInititiated(_connectionId);

            PipeStream messagePipe;
            lock (_stateLock)
            {
                // Repeated or concurrent calls return at once, and Closed is raised only by the
                // call that moved the state to Closing.
                if (State == TransportState.Closing || State == TransportState.Closed)
                {
                    return;
                }

                State = TransportState.Closing;

                messagePipe = _messagePipe;
            }

            // With no live pipe there is nothing to flush, so the transport is marked Closed right
            // away.
            if (messagePipe == null || !messagePipe.IsConnected)
            {
                ClientEventSource.Log.Activity("Pipe is already closed.", _connectionId);

                lock (_stateLock)
                {
                    State = TransportState.Closed;
                }

                _disconnectCts.Cancel();
                OnClose();

                return;
            }

            try
            {
                ClientEventSource.Log.TransportFlushStart(_connectionId);
                // Stopping the processor and awaiting Completed lets queued messages reach the
                // pipe before it is closed.
                _processor.Stop();

                // Wait until we've pushed out the buffered messages
                await _processor.Completed.ConfigureAwait(false);

                ClientEventSource.Log.TransportFlushStop(_connectionId);

                // Close the named pipe
                messagePipe.Close();

                ClientEventSource.Log.Activity("Transport has closed the WebSocket gracefully.", _connectionId);
            }
            catch (Exception e)
            {
                ClientEventSource.Log.Error($"Error encountered during close: {e}", null, _connectionId);
            }
            finally
            {
                // Runs even when flushing failed, so the transport always ends Closed, with its
                // token cancelled and its pipe disposed.
                lock (_stateLock)
                {
                    State = TransportState.Closed;
                    _messagePipe = null;
                }

                _disconnectCts.Cancel();

                messagePipe.Dispose();
            }

            OnClose();
        }

        private void OnClose()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}

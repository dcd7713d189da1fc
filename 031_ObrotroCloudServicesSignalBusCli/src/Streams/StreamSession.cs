/*
 * Runs one streamed exchange from Start to cleanup. OnReceive and the idle timer share the reorder
 * buffer, the next expected sequence and the ended flag under _lock. Start arms the idle timer and
 * launches RunAsync, which runs the receiver's callback while PumpReplyAsync turns the reply
 * payload into numbered messages. When both finish, RunAsync sends the closing marker, removes the
 * session from the multiplexer and disposes the timer and the message. The idle timer runs only
 * while the request is still arriving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client.Streams
{
    /// <summary>
    /// One streamed request and its reply. Incoming stream messages are put in sequence order and
    /// written to the request payload; the receiver's reply payload goes back in chunks numbered
    /// from 0, closed by an empty end-of-stream message, or a reset message if the receiver
    /// failed. Messages come from the connection's single receive loop, so OnReceive runs on one
    /// thread at a time.
    /// </summary>
    internal sealed class StreamSession
    {
        /// <summary>
        /// Upper bound of one reply chunk. If each take fills the buffer, a 153600-byte reply goes
        /// out as 65536, 65536 and 22528 bytes.
        /// </summary>
        private const int ReplyChunkSize = 64 * 1024;

        private readonly StreamMultiplexer _multiplexer;
        private readonly ISignalBusStreamingConnection _connection;
        private readonly OriginMessageContext _origin;
        private readonly StreamedMessage _message;
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Holds messages that arrived ahead of a gap until the gap fills. Receiving 2, then 0,
        /// then 1: 2 waits, 0 is written, then 1 and the waiting 2 are written.
        /// </summary>
        private readonly SortedDictionary<int, OrderedStreamMessage> _pending = new SortedDictionary<int, OrderedStreamMessage>();
        /// <summary>
        /// Cancelling this token runs OnIdle; each CancelAfter call moves the deadline instead of
        /// adding a timer.
        /// </summary>
        private readonly CancellationTokenSource _idle = new CancellationTokenSource();
        private readonly object _lock = new object();
        /// <summary>
        /// Sequence number of the next request message to write to the payload; everything below it
        /// is already written.
        /// </summary>
        private int _nextSequence;
        /// <summary>
        /// Numbers every outgoing reply message, including the closing end or reset marker.
        /// </summary>
        private int _replySequence;
        private bool _requestEnded;

        public StreamSession(StreamMultiplexer multiplexer, ISignalBusStreamingConnection connection, ProtocolMessage request, TimeSpan timeout)
        {
            _multiplexer = multiplexer;
            _connection = connection;
            _timeout = timeout;
            _origin = new OriginMessageContext(request);
            _message = new StreamedMessage(new StreamedRequestMessage(_origin), new StreamedReplyMessage());
            MessageId = request.MessageId;
        }

        public string MessageId { get; }

        public void Start()
        {
            ClientEventSource.Log.StreamStart(MessageId, _connection.ConnectionId);
            // The callback is registered before the timer is armed, so it is in place before the
            // timeout can fire.
            _idle.Token.Register(OnIdle);
            _idle.CancelAfter(_timeout);
            // Not awaited; RunAsync catches and logs its own failures and does its own cleanup.
            Task.Run(RunAsync).Forget();
        }

        public void OnReceive(OrderedStreamMessage message)
        {
            var payload = message.Message.Payload ?? Array.Empty<byte>();
            ClientEventSource.Log.StreamMessageReceived(MessageId, payload.Length, (int)message.ControlFlags);

            lock (_lock)
            {
                // Messages after the end or a reset of the request have nothing left to feed.
                if (_requestEnded)
                {
                    return;
                }

                // Each message that arrives restarts the full idle window.
                _idle.CancelAfter(_timeout);

                if ((message.ControlFlags & StreamControlFlags.Reset) != 0)
                {
                    EndRequest();
                    _message.Request.Payload.Abort(new StreamAbortedException("The stream was reset by its sender."));
                    return;
                }

                // A sequence number already written is a repeat and is dropped.
                if (message.SequenceNumber < _nextSequence)
                {
                    return;
                }

                // A second copy of a sequence still waiting here replaces the first.
                _pending[message.SequenceNumber] = message;
                // Writes every message that is now next in line. With pending 1 and 2 and
                // _nextSequence 1, both are written and _nextSequence becomes 3.
                while (_pending.TryGetValue(_nextSequence, out var next))
                {
                    _pending.Remove(_nextSequence);
                    _nextSequence++;

                    var data = next.Message.Payload ?? Array.Empty<byte>();
                    if (data.Length > 0)
                    {
                        _message.Request.Payload.Append(data);
                        ClientEventSource.Log.StreamRequestWrite(MessageId, data.Length);
                    }

                    if ((next.ControlFlags & StreamControlFlags.EndOfStream) != 0)
                    {
                        EndRequest();
                        _message.Request.Payload.Complete();
                        // Messages still pending after the end are dropped, because EndRequest
                        // clears them.
                        return;
                    }
                }
            }
        }

        private void EndRequest()
        {
            _requestEnded = true;
            _pending.Clear();
            // The request is whole (or gone); the reply may take as long as the receiver needs.
            _idle.CancelAfter(Timeout.InfiniteTimeSpan);
        }

        private void OnIdle()
        {
            lock (_lock)
            {
                // The timer can fire just after the request ended on another thread; the session
                // is then already finishing normally.
                if (_requestEnded)
                {
                    return;
                }

                EndRequest();
            }

            ClientEventSource.Log.Warning("Stream session timed out.", _origin.TransactionId, _connection.ConnectionId);
            // Later messages of this stream are now out of session.
            _multiplexer.Remove(this);
            // Called outside the lock, like the removal above it.
            _message.Request.Payload.Abort(new StreamAbortedException("The stream session timed out."));
        }

        private async Task RunAsync()
        {
            // Started before the callback, so chunks go out while the receiver is still writing.
            var pump = PumpReplyAsync();
            var failed = false;
            try
            {
                await _connection.Received(_message).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                failed = true;
                ClientEventSource.Log.ConnectionReceiveError(ex, _origin.TransactionId, _connection.ConnectionId);
            }
            finally
            {
                // Runs even when the callback throws, so the reply payload is completed and the
                // pump's read loop can reach its end.
                _message.Reply.Payload.Complete();
            }

            try
            {
                await pump.ConfigureAwait(false);
                // The marker follows the last chunk. After chunks 0 and 1 its header is "2;" plus
                // the end-of-stream literal, or the reset literal if the callback threw.
                await SendReplyAsync(Array.Empty<byte>(), failed ? Constants.ResetLiteral : Constants.EndOfStreamLiteral).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.Error($"Sending the stream reply failed: {ex}", _origin.TransactionId, _connection.ConnectionId);
            }
            finally
            {
                lock (_lock)
                {
                    // Stops the idle timer for good before it is disposed, and marks the request
                    // as ended so later messages are ignored.
                    EndRequest();
                }

                // Removes the entry only while it still maps to this instance.
                _multiplexer.Remove(this);
                _idle.Dispose();
                _message.Dispose();
                ClientEventSource.Log.StreamStop(MessageId, _connection.ConnectionId);
            }
        }

        private async Task PumpReplyAsync()
        {
            var buffer = new byte[ReplyChunkSize];
            int count;
            while ((count = await _message.Reply.Payload.TakeAsync(buffer, 0, buffer.Length, CancellationToken.None).ConfigureAwait(false)) > 0)
            {
                ClientEventSource.Log.StreamResponseRead(MessageId, count);
                var chunk = new byte[count];
                Buffer.BlockCopy(buffer, 0, chunk, 0, count);
                await SendReplyAsync(chunk, null).ConfigureAwait(false);
            }
        }

        private Task SendReplyAsync(byte[] payload, string control)
        {
            // Post-increment: the first reply message gets 0.
            var sequence = _replySequence++;
            // Copies the receiver's reply headers and adds the stream header: "5" for a data
            // chunk, or "5;" plus the control literal for the closing message.
            var headers = new Dictionary<string, string>(_message.Reply.Headers)
            {
                [MessageHeaders.Stream] = control == null
                    ? sequence.ToString(CultureInfo.InvariantCulture)
                    : sequence.ToString(CultureInfo.InvariantCulture) + ";" + control
            };

            var reply = new ProtocolMessage
            {
                TransactionId = _origin.TransactionId,
                MessageId = _origin.MessageId,
                Namespace = _origin.SenderId,
                Headers = headers,
                Payload = payload
            };

            // Derived only for the log event; the control literal in the header is what is sent.
            var flags = control == null ? StreamControlFlags.None
                : control == Constants.ResetLiteral ? StreamControlFlags.Reset : StreamControlFlags.EndOfStream;
            ClientEventSource.Log.StreamResponseSent(MessageId, payload.Length, (int)flags);
            return _connection.SendAsync(reply);
        }
    }
}

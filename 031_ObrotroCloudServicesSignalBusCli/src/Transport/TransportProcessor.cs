/*
 * Runs the single send loop for a connection's outgoing traffic. Send serializes a protocol
 * message with protobuf into a pooled stream, queues it and waits until the loop reports it done,
 * failed or cancelled. The loop waits until the queue has items and the TransportSentry reports
 * flowing, then sends items in order, removing each only after it is handled. A send that throws
 * WebSocketException leaves the item at the head for the next pass. The sentry's state callbacks
 * log transitions, and a broken state drains the queue so waiting senders are cancelled.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Transport.Sentry;
using Obrotro.CloudServices.SignalBus.Client.Models;
using ProtoBuf;

namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    internal sealed class TransportProcessor : IDisposable
    {
        private const int MaxOutgoingQueueSize = 128;
        /// <summary>
        /// Created with a capacity argument of 128. EnqueueAsync receives the caller's cancellation
        /// token.
        /// </summary>
        private readonly MessageQueue<TransportQueueItem> _outgoing = new MessageQueue<TransportQueueItem>(MaxOutgoingQueueSize);
        private readonly int _connectionId;
        /// <summary>
        /// Stop ends the loop after its current pass. Abort also trips the second token, which ends
        /// sending and any retry delay currently in progress.
        /// </summary>
        private readonly CancellationTokenSource _stopCts = new CancellationTokenSource();
        private readonly CancellationTokenSource _abortCts = new CancellationTokenSource();
        private readonly TransportSentry _sentry;
        private readonly ISignalBusTransport _transport;
        private readonly TransportSendHandler _sender;
        private Task _outgoingProcessorTask;

        public TransportProcessor(ISignalBusTransport transport, int connectionId)
        {
            _connectionId = connectionId;
            _transport = transport;
            _sentry = new TransportSentry(IsTransportConnected);
            _sender = new TransportSendHandler(this, _transport, _connectionId);
            _sentry.OnBroken = OnBroken;
            _sentry.OnInterrupted = OnInterrupted;
            _sentry.OnFlowing = OnFlowing;
        }

        /// <summary>
        /// Null until Start has run, since the loop task is created there.
        /// </summary>
        public Task Completed => _outgoingProcessorTask;
        public bool IsFlowing => _sentry.IsFlowing;
        public bool IsInterrupted => _sentry.IsInterrupted;
        public bool IsBroken => _sentry.IsBroken;

        private void OnFlowing()
        {
            ClientEventSource.Log.Activity("TransportProcessor entered FLOWING state.", _connectionId);
        }

        private void OnInterrupted()
        {
            ClientEventSource.Log.Error("TransportProcessor entered INTERRUPTED state.", string.Empty, _connectionId);
        }

        private void OnBroken()
        {
            ClientEventSource.Log.Error("TransportProcessor entered BROKEN state.", string.Empty, _connectionId);
            // Cancelling every queued item here makes callers of Send observe cancellation instead
            // of waiting on a transport that won't recover.
            Drain();
        }

        public void Start()
        {
            _outgoingProcessorTask = Process();
        }

        private async Task Process()
        {
            while (!_stopCts.IsCancellationRequested)
            {
                try
                {
                    await Available().ConfigureAwait(false);
                    await SendQueuedMessages().ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    ClientEventSource.Log.Activity($"{nameof(TransportProcessor)}.{nameof(Process)} loop received cancellation.", _connectionId);
                }
                catch (Exception e)
                {
                    ClientEventSource.Log.Error($"Exception caught by {nameof(TransportProcessor)}: {e}", string.Empty, _connectionId);
                    // Any other failure is logged and the loop resumes, keeping the current item
                    // queued for another attempt.
                    continue;
                }
            }
        }

        private async Task Available()
        {
            try
            {
                // Waits first for queued work and then for a flowing transport. A stop request
                // ends either wait, and this method then returns normally so the loop can recheck
                // its condition.
                await _outgoing.Available(_stopCts.Token).ConfigureAwait(false);
                await _sentry.Flowing(_stopCts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // just return
            }
        }

        private async Task SendQueuedMessages()
        {
            // The item is only peeked, so it stays first in the queue while its send is in flight.
            // The queue's order is therefore also the send order.
            while (!_abortCts.IsCancellationRequested && _sentry.IsFlowing && _outgoing.TryPeek(out var item))
            {
                if (_sentry.IsBroken)
                {
                    item.Fail(new InvalidOperationException("Transport is disconnected."));
                    DropItem();
                    continue;
                }

                // Rejects items whose stream was already disposed or is missing, so the sender
                // never reads a closed buffer.
                if (item.Data == null || !item.Data.CanRead)
                {
                    item.Fail(new InvalidOperationException("Cannot read message stream."));
                    DropItem();
                    continue;
                }

                try
                {
                    await SendMessageCore(item).ConfigureAwait(false);
                }
                catch (WebSocketException e)
                {
                    ClientEventSource.Log.Error($"Message remaining queued, caught: {e}", string.Empty, _connectionId);
                    // Stops this pass with the item still queued. It is retried once Available
                    // reports the transport flowing again.
                    break;
                }

                // The item is disposed only after Done, which also releases its pooled stream. If
                // SendMessageCore already failed the item, this Done has no effect, but the item
                // is still removed.
                using (item)
                {
                    item.Done();
                    DropItem();
                }
            }
        }

        private void DropItem()
        {
            _outgoing.TryDequeue(out var _);
        }

        private async Task SendMessageCore(TransportQueueItem item)
        {
            try
            {
                await _sender.Send(item.Data, _abortCts.Token).ConfigureAwait(false);
            }
            catch (WebSocketException)
            {
                // retry if client is not connected
                ClientEventSource.Log.Error("First send attempt failed.", string.Empty, _connectionId);

                // With a broken transport the item is failed and not rethrown. The caller then
                // removes it as processed, and its sender sees the InvalidOperationException.
                if (_sentry.IsBroken)
                {
                    item.Fail(new InvalidOperationException("Transport has disconnected."));
                    return;
                }

                if (!IsTransportConnected())
                {
                    // A dropped connection moves the sentry to interrupted, which holds the loop
                    // in Available until the sentry flows again.
                    _sentry.Interrupt();
                }

                throw;
            }
        }

        private bool IsTransportConnected()
        {
            return _transport.State == TransportState.Connected;
        }

        /// <summary>
        /// Completes only when the loop has handled this message, not when it is queued. The
        /// resulting task carries the item's failure or cancellation.
        /// </summary>
        public async Task Send(ProtocolMessage message, CancellationToken cancel)
        {
            if (_stopCts.IsCancellationRequested)
            {
                throw new InvalidOperationException("Processor has been stopped. Not accepting new messages.");
            }

            if (_sentry.IsBroken)
            {
                throw new InvalidOperationException("Transport is disconnected.");
            }

            var stream = SharedMemoryPool.GetStream();
            try
            {
                Serializer.Serialize(stream, message);
                // Rewinds so the send handler's segment, which starts at Position, covers the
                // whole serialized message.
                stream.Seek(0, SeekOrigin.Begin);

                var processItem = new TransportQueueItem(stream);
                await _outgoing.EnqueueAsync(processItem, cancel).ConfigureAwait(false);
                await processItem.Processed.ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Covers failures in serialization, queueing and processing. In the success path,
                // the loop disposes the stream through the item instead.
                stream.Dispose();
                throw;
            }
        }

        public void Interrupt() => _sentry.Interrupt();

        public void Resume() => _sentry.Reset();

        /// <summary>
        /// Stop comes first so no new messages are accepted while the queue is being drained.
        /// </summary>
        public void Abort()
        {
            Stop();

            _abortCts.Cancel();
            Drain();
        }

        internal void Drain()
        {
            while (_outgoing.TryDequeue(out var item))
            {
                item.Cancel();
                item.Dispose();
            }
        }

        public void Stop()
        {
            _stopCts.Cancel();
        }

        /// <summary>
        /// Cancels both tokens and disposes them and the sentry. It does not wait for the Completed
        /// task.
        /// </summary>
        public void Dispose()
        {
            _stopCts.Cancel();
            _stopCts.Dispose();

            _abortCts.Cancel();
            _abortCts.Dispose();

            _sentry.Dispose();
        }
    }
}

/*
 * Pushes one serialized message to the transport, retrying on any exception with an exponentially
 * growing delay. The delay starts from 250 ms and is capped at 10 seconds, with up to six attempts
 * in total.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    internal sealed class TransportSendHandler
    {
        private const int DefaultSendRetries = 6;
        private readonly int _connectionId;
        private readonly TransportProcessor _processor;
        private readonly ISignalBusTransport _transport;

        public TransportSendHandler(TransportProcessor processor, ISignalBusTransport transport, int connectionId)
        {
            _processor = processor;
            _transport = transport;
            _connectionId = connectionId;
        }

        public Task Send(MemoryStream message, CancellationToken cancellation)
        {
            // Assumes Position is 0, since the count is the full Length. Send in
            // TransportProcessor rewinds before queueing. For example, a 300-byte stream gives the
            // segment covering offsets 0 to 299 of the underlying buffer.
            var data = new ArraySegment<byte>(message.GetBuffer(), (int)message.Position, (int)message.Length);
            return SendWithExponentialRetry(data, cancellation);
        }

        private async Task SendWithExponentialRetry(ArraySegment<byte> data, CancellationToken cancel = default)
        {
            var attempt = 0;
            // If cancellation or a broken processor ends the loop, the method returns normally
            // without having sent the data.
            while (!cancel.IsCancellationRequested && !_processor.IsBroken)
            {
                try
                {
                    await _transport.SendDataAsync(data).ConfigureAwait(false);
                    break;
                }
                catch (Exception e)
                {
                    ClientEventSource.Log.Error("Send failed with " + e.Message, string.Empty, _connectionId);
                    // The counter counts failures. The sixth failure rethrows the exception, and
                    // failures one through five are followed by a delay before the next try.
                    if (++attempt >= DefaultSendRetries)
                    {
                        throw;
                    }
                }

                await MicroRetry.ExponentialDelay(250, attempt, 10000, cancel).ConfigureAwait(false);
            }
        }
    }
}

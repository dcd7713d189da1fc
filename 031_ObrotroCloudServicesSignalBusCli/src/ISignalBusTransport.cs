/*
 * Contract for a transport that connects, sends protocol messages or raw byte segments, aborts or
 * closes, and reports its state, reconnection, closing and errors.
 */
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Transport;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public interface ISignalBusTransport : IDisposable
    {
        event EventHandler<ReconnectEventArgs> Reconnecting;
        event EventHandler Closed;
        event EventHandler<ErrorEventArgs> Error;

        TransportState State { get; }

        /// <summary>
        /// Headers come from a callback that returns key/value pairs rather than from a fixed
        /// collection.
        /// </summary>
        Task ConnectAsync(Func<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>> headerProvider, CancellationToken cancellationToken);
        Task SendMessage(ProtocolMessage message);
        Task SendDataAsync(ArraySegment<byte> data);
        void Abort();
        Task CloseAsync(CancellationToken cancellationToken);
    }
}

/*
 * Contract for a connection that opens and closes asynchronously with cancellation, sends protocol
 * messages, exposes its namespaces, numeric id and transport state, and raises lifecycle and error
 * events.
 */
using Obrotro.CloudServices.SignalBus.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public interface ISignalBusConnection : IDisposable
    {
        IReadOnlyList<string> Namespaces { get; }

        int ConnectionId { get; }

        Transport.TransportState TransportState { get; }

        event EventHandler Opened;
        event EventHandler Closed;

        event EventHandler<ReconnectEventArgs> Reconnecting;
        event EventHandler<ErrorEventArgs> Error;

        Task OpenAsync(CancellationToken cancellationToken);
        Task CloseAsync(CancellationToken cancellationToken);
        Task SendAsync(ProtocolMessage message);
        /// <summary>
        /// Synchronous and takes no token, unlike CloseAsync.
        /// </summary>
        void Abort();
    }
}

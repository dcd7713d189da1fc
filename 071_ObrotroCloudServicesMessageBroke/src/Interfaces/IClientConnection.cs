/*
 * Defines a disposable per-topic connection that is started, then sends protocol messages, and is
 * then stopped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IClientConnection : IDisposable
    {
        string Topic { get; }
        int ConnectionId { get; }
        bool IsConnected { get; }
        /// <summary>
        /// The returned boolean reports whether the start succeeded, separately from IsConnected.
        /// </summary>
        Task<bool> StartAsync(CancellationToken cancellationToken);
        Task SendAsync(ProtocolMessage message, CancellationToken cancellationToken);
        Task StopAsync(CancellationToken cancellationToken);
    }
}

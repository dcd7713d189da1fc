/*
 * Defines a disposable named pipe endpoint that connects and then asynchronously reads and writes
 * whole protocol messages. Each operation takes a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    public interface INamedPipe : IDisposable
    {
        Task ConnectAsync(CancellationToken cancellationToken);
        bool IsConnected { get; }
        Task<ProtocolMessage> ReadMessageAsync(CancellationToken cancellationToken);
        Task WriteMessageAsync(ProtocolMessage message, CancellationToken cancellationToken);
    }
}

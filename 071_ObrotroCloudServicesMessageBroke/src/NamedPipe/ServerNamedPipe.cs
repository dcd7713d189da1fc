using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Pipe;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    /// <summary>
    /// Server end of a message-mode pipe that reads and writes whole ProtocolMessage values.
    /// </summary>
    public class ServerNamedPipe : INamedPipe
    {
        private readonly NamedPipeServerStream _serverPipe;

        public ServerNamedPipe(string pipeName, PipeSecurity pipeSecurity)
        {
            // One instance per pipe name, message transmission so each write arrives as one read,
            // asynchronous so WaitForConnectionAsync and the reads honour cancellation; 64 KB in
            // and out buffers.
            // Without a PipeSecurity (off Windows, where pipes carry no ACL) the pipe is made without one.
            _serverPipe = pipeSecurity == null
                ? new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeStreamExtensions.TransmissionMode, PipeOptions.Asynchronous, 65536, 65536)
                : NamedPipeServerStreamAcl.Create(
                pipeName,
                PipeDirection.InOut,
                1,
                PipeTransmissionMode.Message,
                PipeOptions.Asynchronous,
                65536,
                65536,
                pipeSecurity);
        }

        public void Dispose()
        {
            _serverPipe?.Dispose();
        }

        /// <summary>
        /// Completes once a client attaches; cancellation ends the wait with an exception.
        /// </summary>
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            await _serverPipe.WaitForConnectionAsync(cancellationToken);
        }

        public bool IsConnected => _serverPipe.IsConnected;

        public async Task<ProtocolMessage> ReadMessageAsync(CancellationToken cancellationToken)
        {
            return await _serverPipe.ReadMessageAsync(cancellationToken);
        }

        public async Task WriteMessageAsync(ProtocolMessage message, CancellationToken cancellationToken)
        {
            await _serverPipe.WriteMessageAsync(message, cancellationToken);
        }
    }
}

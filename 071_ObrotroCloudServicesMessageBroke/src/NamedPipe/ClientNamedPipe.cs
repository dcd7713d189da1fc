/*
 * Wraps a named-pipe client on the local machine, opened for two-way asynchronous use, and exposes
 * connecting, connection state and whole protocol message reads and writes. ConnectAsync must
 * complete before reading or writing, because the pipe's read mode is set only after the
 * connection is made.
 */
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Pipe;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    public class ClientNamedPipe : INamedPipe
    {
        private readonly NamedPipeClientStream _clientPipe;

        public ClientNamedPipe(string pipeName)
        {
            _clientPipe = new NamedPipeClientStream(
                ".",
                pipeName,
                PipeDirection.InOut,
                PipeOptions.Asynchronous);
        }

        public void Dispose()
        {
            _clientPipe?.Dispose();
        }

        public async Task ConnectAsync(CancellationToken cancellationToken)
        { 
            await _clientPipe.ConnectAsync(cancellationToken);
            // A pipe's ReadMode cannot be set until it is connected, so this line has to come
            // after the awaited connect.
            _clientPipe.ReadMode = PipeStreamExtensions.TransmissionMode;
        }

        public bool IsConnected => _clientPipe.IsConnected;

        public async Task<ProtocolMessage> ReadMessageAsync(CancellationToken cancellationToken)
        {
            // Framing and decoding are left to the shared pipe extension methods.
            return await _clientPipe.ReadMessageAsync(cancellationToken);
        }

        public async Task WriteMessageAsync(ProtocolMessage message, CancellationToken cancellationToken)
        {
            await _clientPipe.WriteMessageAsync(message, cancellationToken);
        }
    }
}

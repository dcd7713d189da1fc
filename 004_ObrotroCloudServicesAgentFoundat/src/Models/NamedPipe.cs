using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Models
{
    /// <summary>
    /// One pipe and the lock that keeps its writers from interleaving.
    /// </summary>
    public sealed class NamedPipe : IDisposable
    {
        public NamedPipe(PipeStream stream)
        {
            Stream = new PipeMessageStream(stream ?? throw new ArgumentNullException(nameof(stream)));
        }

        /// <summary>
        /// Message mode exists on Windows only; elsewhere the pipes run in byte mode and
        /// <see cref="PipeMessageStream"/> marks where each message ends.
        /// </summary>
        public static PipeTransmissionMode TransmissionMode =>
            OperatingSystem.IsWindows() ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte;

        public PipeMessageStream Stream { get; }

        public SemaphoreSlim WriteSemaphore { get; } = new SemaphoreSlim(1, 1);

        public void Dispose()
        {
            Stream.Dispose();
            WriteSemaphore.Dispose();
        }
    }

    /// <summary>
    /// A pipe read and written one message at a time. On Windows the pipe's own message mode keeps the messages apart;
    /// elsewhere each written message is preceded by its length, and <see cref="IsMessageComplete"/> turns true once
    /// that many bytes have been read.
    /// </summary>
    public sealed class PipeMessageStream : IDisposable
    {
        private readonly PipeStream _pipe;
        private readonly bool _framed;
        private readonly byte[] _header = new byte[4];
        private int _remaining;
        private bool _ended;

        public PipeMessageStream(PipeStream pipe)
        {
            _pipe = pipe;
            _framed = !OperatingSystem.IsWindows();
        }

        /// <summary>A socket-backed pipe stays connected after the other end closed it; the end of its stream tells.</summary>
        public bool IsConnected => !_ended && _pipe.IsConnected;

        public bool IsMessageComplete => _framed ? _remaining == 0 : _pipe.IsMessageComplete;

        /// <summary>Reads from the current message only; 0 means the other end closed the pipe.</summary>
        public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (!_framed)
            {
                return await _pipe.ReadAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
            }
            if (_remaining == 0)
            {
                if (!await ReadExactlyAsync(_header, cancellationToken).ConfigureAwait(false))
                {
                    _ended = true;
                    return 0;
                }
                _remaining = BitConverter.ToInt32(_header, 0);
                if (_remaining <= 0)
                {
                    _remaining = 0;
                    return 0;
                }
            }
            var read = await _pipe.ReadAsync(buffer, offset, Math.Min(count, _remaining), cancellationToken).ConfigureAwait(false);
            _remaining -= read;
            _ended = read == 0;
            return read;
        }

        /// <summary>Writes one whole message.</summary>
        public async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (!_framed)
            {
                await _pipe.WriteAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
                return;
            }
            var framed = new byte[count + 4];
            BitConverter.GetBytes(count).CopyTo(framed, 0);
            Array.Copy(buffer, offset, framed, 4, count);
            await _pipe.WriteAsync(framed, 0, framed.Length, cancellationToken).ConfigureAwait(false);
        }

        public Task FlushAsync(CancellationToken cancellationToken) => _pipe.FlushAsync(cancellationToken);

        /// <summary>Waits for the reader on Windows; a socket-backed pipe has nothing to wait for once flushed.</summary>
        public void WaitForPipeDrain()
        {
            if (!_framed)
            {
                _pipe.WaitForPipeDrain();
            }
        }

        public void Dispose() => _pipe.Dispose();

        private async Task<bool> ReadExactlyAsync(byte[] buffer, CancellationToken cancellationToken)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = await _pipe.ReadAsync(buffer, read, buffer.Length - read, cancellationToken).ConfigureAwait(false);
                if (count == 0)
                {
                    if (read == 0)
                    {
                        return false;
                    }
                    throw new IOException("The pipe ended inside a message header.");
                }
                read += count;
            }
            return true;
        }
    }
}

/*
 * Wraps one StreamPipe: the internal Append, Complete and Abort are the writer side used by the
 * session, while Read and ReadAsync are the reader side, so the public surface only reads.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.Protocol.Streams
{
    /// <summary>
    /// The payload of a streamed request, read by the receiver while the stream session still
    /// writes the chunks that arrive. Reading ends (0) after the end-of-stream message; a reset or
    /// timeout makes the read throw StreamAbortedException.
    /// </summary>
    public sealed class RequestStream : Stream
    {
        private readonly StreamPipe _pipe;

        public RequestStream(BufferPool bufferPool)
        {
            _pipe = new StreamPipe(bufferPool);
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Blocks the calling thread until data arrives or the pipe is completed or aborted;
            // CancellationToken.None means the wait cannot be cancelled.
            return _pipe.ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            // May return fewer bytes than count when only part is buffered; a count of 0 returns 0
            // at once.
            return _pipe.ReadAsync(buffer, offset, count, cancellationToken);
        }

        internal void Append(byte[] data)
        {
            // Buffers the whole chunk and wakes a waiting reader; throws InvalidOperationException
            // once Complete or Abort has run.
            _pipe.Write(data, 0, data.Length);
        }

        internal void Complete() => _pipe.Complete();

        /// <summary>
        /// Later reads throw this error even if buffered bytes remain.
        /// </summary>
        internal void Abort(Exception error) => _pipe.Abort(error);

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing before Complete aborts the pipe with ObjectDisposedException, so a
                // pending read throws instead of waiting forever.
                _pipe.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

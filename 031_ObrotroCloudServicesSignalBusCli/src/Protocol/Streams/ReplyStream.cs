using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.Protocol.Streams
{
    /// <summary>
    /// The payload of a streamed reply. The receiver writes to it; the stream session sends what
    /// was written as ordered stream messages while the receiver is still writing, and ends the
    /// stream once the receiver's callback returns.
    /// </summary>
    public sealed class ReplyStream : Stream
    {
        private readonly StreamPipe _pipe;

        public ReplyStream(BufferPool bufferPool)
        {
            _pipe = new StreamPipe(bufferPool);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _pipe.Write(buffer, offset, count);
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _pipe.Write(buffer, offset, count);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes what was written so far for sending; 0 once the reply is complete and drained.
        /// </summary>
        internal Task<int> TakeAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return _pipe.ReadAsync(buffer, offset, count, cancellationToken);
        }

        internal void Complete() => _pipe.Complete();

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _pipe.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Streams;

namespace Obrotro.CloudServices.Protocol.Streams
{
    /// <summary>
    /// In-memory pipe over pooled circular buffers, for one writer and one reader. Writes never
    /// block (the buffer grows); reads wait until data comes, the writer completes (0 is then
    /// returned once drained) or the pipe is aborted (the abort error is thrown).
    /// </summary>
    internal sealed class StreamPipe : IDisposable
    {
        private readonly CircularByteBuffer _buffer;
        private readonly AsyncManualResetEvent _changed = new AsyncManualResetEvent();
        private volatile bool _completed;
        private volatile Exception _error;

        public StreamPipe(BufferPool bufferPool)
        {
            _buffer = new CircularByteBuffer(bufferPool);
        }

        public bool IsCompleted => _completed;

        public void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            if (_completed)
            {
                throw new InvalidOperationException("The stream has been completed.");
            }

            // The circular buffer may take fewer bytes than offered when a segment fills; it then
            // adds a segment on the next call.
            while (count > 0)
            {
                var written = _buffer.Write(buffer, offset, count);
                offset += written;
                count -= written;
            }

            _changed.Set();
        }

        public void Complete()
        {
            _completed = true;
            _changed.Set();
        }

        public void Abort(Exception error)
        {
            _error = error;
            _completed = true;
            _changed.Set();
        }

        public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            if (count == 0)
            {
                return 0;
            }

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (_error != null)
                {
                    throw _error;
                }

                // Reset before reading, so a write landing after the read still wakes the wait.
                _changed.Reset();
                var read = _buffer.Read(buffer, offset, count);
                if (read > 0)
                {
                    return read;
                }

                if (_completed)
                {
                    // The writer finishes writing before it completes, so one more read sees
                    // everything it wrote.
                    return _error != null ? throw _error : _buffer.Read(buffer, offset, count);
                }

                var wait = _changed.WaitAsync(cancellationToken);
                if (cancellationToken.CanBeCanceled)
                {
                    await Task.WhenAny(wait, Task.Delay(Timeout.Infinite, cancellationToken)).ConfigureAwait(false);
                }
                else
                {
                    await wait.ConfigureAwait(false);
                }

                // The event completes its waiters on the writer's thread; leave it at once.
                await Task.Yield();
            }
        }

        public void Dispose()
        {
            if (!_completed)
            {
                Abort(new ObjectDisposedException(nameof(StreamPipe)));
            }
        }
    }
}

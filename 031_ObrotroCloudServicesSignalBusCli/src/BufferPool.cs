/*
 * Keeps a fixed set of equal-size byte arrays for reuse across threads. Take hands out a pooled
 * array when one is free. When the pool is empty it allocates a fresh array of the fallback size
 * instead, flagged so it is not pooled later. Return puts an array back only when it came from the
 * pool.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public class BufferPool
    {
        private readonly int _bufferSize;
        private readonly int _fallbackBufferSize;
        private readonly ConcurrentBag<byte[]> _buffers;

        public BufferPool(int numberBuffers, int bufferSize = 128 * 1024, int fallbackBufferSize = 64 * 1024)
        {
            if (bufferSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(bufferSize));
            }
            _bufferSize = bufferSize;
            _fallbackBufferSize = fallbackBufferSize;
            // Every pooled array is created up front at the full buffer size, and the pool never
            // grows past this count.
            _buffers = new ConcurrentBag<byte[]>(Enumerable.Range(0, numberBuffers).Select(_ => new byte[_bufferSize]));
        }

        public PooledBuffer Take()
        {
            if (_buffers.TryTake(out var buffer))
            {
                return new PooledBuffer(buffer, true);
            }
            buffer = new byte[_fallbackBufferSize];
            return new PooledBuffer(buffer, false);
        }

        public void Return(PooledBuffer buffer)
        {
            // Arrays of the wrong length are dropped here, and so are fallback arrays flagged
            // false by Take. Even when the fallback size equals the buffer size, the flag alone
            // keeps those arrays out of the pool.
            if (buffer.Buffer.Length != _bufferSize || !buffer.ShouldReturn)
            {
                return;
            }
            _buffers.Add(buffer.Buffer);
        }
    }

}

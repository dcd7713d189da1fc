using System.IO;
using Microsoft.IO;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Process-wide pools: recyclable memory streams for serialized messages and fixed-size
    /// buffers for stream payloads.
    /// </summary>
    public static class SharedMemoryPool
    {
        /// <summary>
        /// Eight 128 KB buffers are kept; more are made on demand by the pool's fallback.
        /// </summary>
        private const int PooledBufferCount = 8;

        private static readonly RecyclableMemoryStreamManager StreamManager = new RecyclableMemoryStreamManager();
        private static readonly BufferPool Buffers = new BufferPool(PooledBufferCount);

        /// <summary>
        /// The caller owns the stream; disposing it returns its blocks to the pool.
        /// </summary>
        public static MemoryStream GetStream()
        {
            return StreamManager.GetStream();
        }

        public static BufferPool GetBufferPool()
        {
            return Buffers;
        }
    }
}

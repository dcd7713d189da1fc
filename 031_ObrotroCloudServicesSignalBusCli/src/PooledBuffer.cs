namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// An array handed out by a BufferPool; ShouldReturn is false for fallback arrays the pool
    /// made when it was empty, which must not be put back.
    /// </summary>
    public readonly struct PooledBuffer
    {
        public PooledBuffer(byte[] buffer, bool shouldReturn)
        {
            Buffer = buffer;
            ShouldReturn = shouldReturn;
        }

        public byte[] Buffer { get; }

        public bool ShouldReturn { get; }
    }
}

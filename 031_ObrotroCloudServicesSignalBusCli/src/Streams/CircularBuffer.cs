using System;
using System.Net.WebSockets;
using System.Threading;

namespace Obrotro.CloudServices.SignalBus.Client.Streams
{
    /// <summary>
    /// Fixed-size ring over one pooled array. One slot always stays free, so write equal to read
    /// means empty and a segment holds at most Capacity - 1 bytes. No locks are taken: each index
    /// is published with Volatile.Write by its own side, which keeps them consistent only with one
    /// reading thread and one writing thread.
    /// </summary>
    internal sealed class CircularBufferSegment
    {
        internal PooledBuffer PooledBuffer { get; }
        private static bool IsPowerOfTwo(int number)
        {
            return (number != 0) && ((number & (number - 1)) == 0);
        }

        private readonly int _capacity;
        private readonly byte[] _array;

        internal CircularBufferSegment Next;

        public CircularBufferSegment(PooledBuffer pooled)
        {
            PooledBuffer = pooled;
            var buffer = pooled.Buffer;
            var length = buffer.Length;
            // A power of two is required so IndexOf can wrap with a mask.
            if (length <= 0
                || !IsPowerOfTwo(length))
            {
                throw new ArgumentException("Buffer size must be a positive power of 2.", nameof(buffer));
            }

            _array = buffer;
            _capacity = _array.Length;
        }

        public int Capacity => _capacity;

        private int _read;

        private int _write;

        internal bool IsEmpty()
        {
            return _read == Volatile.Read(ref _write);
        }

        public bool TryRead(out byte item)
        {
            item = default(byte);
            var currentWrite = Volatile.Read(ref _write);
            var currentRead = _read;

            if (IsEmpty(currentWrite, currentRead))
            {
                return false;
            }

            item = _array[currentRead];

            // The byte is copied out before the index is published, so the writer cannot overwrite
            // it first.
            Volatile.Write(ref _read, IndexOf(currentRead + 1));

            return true;
        }

        /// <summary>
        /// Returns the bytes copied, possibly fewer than count; 0 means the segment was empty or
        /// count was 0.
        /// </summary>
        public int Read(byte[] destination, int offset, int count)
        {
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            if (count < 0
                || offset + count > destination.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (count == 0)
            {
                return 0;
            }

            var currentWrite = Volatile.Read(ref _write);
            var currentRead = _read;
            if (IsEmpty(currentWrite, currentRead))
            {
                return 0;
            }

            var dataRead = 0;

            // Bytes readable without wrapping: up to the array end when the data wraps, otherwise
            // up to the write index.
            var firstAvailable = currentWrite < currentRead
                ? _capacity - currentRead
                : currentWrite - currentRead;

            if (count <= firstAvailable)
            {
                Buffer.BlockCopy(_array, currentRead, destination, offset, count);
                dataRead = count;
            }
            else
            {
                Buffer.BlockCopy(_array, currentRead, destination, offset, firstAvailable);
                dataRead += firstAvailable;

                // With capacity 8, read 6, write 2 and count 5: the first copy takes indexes 6 and
                // 7, the second takes min(3, 2) = 2 from index 0, read ends at 2 and 4 is
                // returned.
                var secondAvailable = Math.Min(count - dataRead, currentWrite);
                if (currentWrite < currentRead
                    && currentWrite > 0
                    && secondAvailable > 0)
                {
                    Buffer.BlockCopy(_array, 0, destination, offset + dataRead, secondAvailable);
                    dataRead += secondAvailable;
                }
            }

            // Publishing the read index last hands the emptied slots back to the writer.
            Volatile.Write(ref _read, IndexOf(currentRead + dataRead));

            return dataRead;
        }

        public bool TryWrite(byte item)
        {
            var currentWrite = _write;
            var currentRead = Volatile.Read(ref _read);

            if (IsFull(currentWrite, currentRead))
            {
                return false;
            }

            _array[currentWrite] = item;
            Volatile.Write(ref _write, IndexOf(currentWrite + 1));

            return true;
        }

        private bool IsFull(int writeIndex, int readIndex)
        {
            // Full means one more byte would make write equal read, which the index math reads as
            // empty.
            return IndexOf(writeIndex + 1) == readIndex;
        }

        /// <summary>
        /// Returns how many bytes fit, possibly fewer than count; 0 only when the segment is full
        /// or count is 0.
        /// </summary>
        public int Write(
            byte[] source,
            int offset,
            int count)
        {
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            if (count < 0
                || offset + count > source.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            var currentWrite = _write;
            var currentRead = Volatile.Read(ref _read);

            if (IsFull(currentWrite, currentRead))
            {
                return 0;
            }

            var dataWritten = 0;

            // Free space without wrapping: up to the array end when the write head is at or ahead
            // of the read head, otherwise up to the read head.
            var firstAvailable = currentRead <= currentWrite
                ? _capacity - currentWrite
                : currentRead - currentWrite;

            // Check if the write is going to hit the read head
            if (IndexOf(currentWrite + firstAvailable) == currentRead)
            {
                // Stop one short of the read head, so we don't have to handle the case where we fill the buffer
                // (where write == read, which we interpret as "empty" in our math)
                firstAvailable--;
            }

            if (count <= firstAvailable)
            {
                Buffer.BlockCopy(source, offset, _array, currentWrite, count);
                dataWritten = count;
            }
            else
            {
                Buffer.BlockCopy(source, offset, _array, currentWrite, firstAvailable);
                dataWritten += firstAvailable;

                // With capacity 8, read 3, write 6 and count 5: the first copy fills 6 and 7, the
                // second fills min(3, 3 - 1) = 2 bytes at 0 and 1, write ends at 2, one short of
                // read, and 4 is returned. With read at 0 nothing wraps and firstAvailable was
                // already cut to 1.
                var secondAvailable = Math.Min(count - dataWritten, currentRead - 1);
                if (currentWrite >= currentRead
                    && currentRead > 0
                    && secondAvailable > 0)
                {
                    Buffer.BlockCopy(source, offset + dataWritten, _array, 0, secondAvailable);
                    dataWritten += secondAvailable;
                }
            }

            // Published after the copy, so the reader never sees slots that are not yet written.
            Volatile.Write(ref _write, IndexOf(currentWrite + dataWritten));

            return dataWritten;
        }

        private bool IsEmpty(int writeIndex, int readIndex)
        {
            return IndexOf(readIndex) == writeIndex;
        }

        /// <summary>
        /// Bitwise AND takes the positive modulus
        /// </summary>
        private int IndexOf(int absoluteIndex)
        {
            // With capacity 16, index 17 masks to 17 & 15 = 1.
            return absoluteIndex & (_capacity - 1);
        }
    }

    /// <summary>
    /// A pooled version of <see cref="T:System.Collections.Generic.Queue`1"/> which operates over bytes
    /// instead of generic values. This allows us to have pooled memory support so we don't "thrash" the GC.
    /// </summary>
    public class CircularByteBuffer
    {
        /// <summary>
        /// Chain of pooled segments: writes go to _tail, reads drain _head, and a drained head goes
        /// back to the pool. Read and Write may move fewer than count bytes, so callers loop until
        /// everything is moved.
        /// </summary>
        private readonly BufferPool _bufferPool;

        private CircularBufferSegment _head;
        private CircularBufferSegment _tail;

        public CircularByteBuffer(BufferPool bufferPool)
        {
            if (bufferPool == null)
            {
                throw new ArgumentNullException(nameof(bufferPool));
            }

            _bufferPool = bufferPool;

            var segment = new CircularBufferSegment(_bufferPool.Take());
            _head = _tail = segment;
        }

        public int Read(byte[] destination, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }

            var amountRead = _head.Read(destination, offset, count);
            if (amountRead == 0)
            {
                // We've hit the end of the segment row
                var next = Volatile.Read(ref _head.Next);
                // A segment gets Next only after it has filled, so once it is drained and has a
                // successor no writer touches it again and it can go back to the pool.
                if (next == null)
                {
                    // the current segment is the only element left on the queue
                    // so exit early
                    return amountRead;
                }

                // remove the current head and return it to the pool
                if (!_head.IsEmpty())
                {
                    // this is an interesting race window condition to check in
                    // the case of sequential reads and writes to the buffer.
                    // It means that what we thought was the end of the segment, is actually
                    // not, so revert back to the head.
                    return _head.Read(destination, offset, count);
                }

                // We've completed a segment, so return the head to the pool.
                _bufferPool.Return(_head.PooledBuffer);

                _head = next;
                return _head.Read(destination, offset, count);
            }

            return amountRead;
        }

        public int Write(byte[] source, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }

            var amountWritten = _tail.Write(source, offset, count);
            if (amountWritten == 0)
            {
                // We've hit the end of the segment row, so expand
                ClientEventSource.Log.Activity("Expanding the circular buffer.");
                // A segment is added only when the tail is full; a partial write returns its count
                // and does not expand.
                var newSegment = new CircularBufferSegment(_bufferPool.Take());

                // Linked before _tail moves, with Volatile.Write, so a reader that sees Next also
                // sees a fully built segment.
                Volatile.Write(ref _tail.Next, newSegment);
                _tail = newSegment;

                return _tail.Write(source, offset, count);
            }

            return amountWritten;
        }
    }

    /// <summary>
    /// An ordering structure to aid in writing "ordered" streams to the websocket,
    /// where stream messages are ordered by a sequence number, per-stream.
    /// </summary>
    internal struct OrderedStreamMessage
    {
        /// <summary>
        /// The stream header is a sequence number, optionally followed by ';' and a control
        /// literal; for example "12;" plus the end-of-stream literal gives sequence 12 with
        /// EndOfStream. A missing header or a non-numeric sequence throws.
        /// </summary>
        public static OrderedStreamMessage CreateFrom(Models.ProtocolMessage message)
        {
            if (!message.Headers.TryGetValue(MessageHeaders.Stream, out var rawHeader))
            {
                throw new InvalidOperationException("Malformed streaming message. Missing required streaming header.");
            }

            var result = new OrderedStreamMessage { Message = message };
            // Get sequence number.
            var sequenceHeader = rawHeader;
            var first = rawHeader.IndexOf(";", 0, StringComparison.Ordinal);
            // A ';' at index 0 is not taken as a separator, so the whole header goes to
            // int.TryParse and fails.
            if (first > 0)
            {
                sequenceHeader = rawHeader.Substring(0, first);
                result.ControlFlags = SetFlags(rawHeader, first);
            }

            if (!int.TryParse(sequenceHeader, out var sequenceNumber))
            {
                throw new InvalidOperationException("Malformed streaming header. Invalid sequence number.");
            }

            result.SequenceNumber = sequenceNumber;
            return result;
        }

        private static StreamControlFlags SetFlags(string header, int separatorIndex)
        {
            if (header.Length < separatorIndex + 1)
            {
                return StreamControlFlags.None;
            }
            // The search window is at most the literal's length, starting just after ';', so a
            // literal matches only right after the separator; such a match is at index 2 or
            // higher, so the > 0 test holds whenever it is found.
            if (header.IndexOf(Constants.EndOfStreamLiteral,
                    separatorIndex + 1,
                    Math.Min(Constants.EndOfStreamLiteral.Length, header.Length - separatorIndex - 1),
                    StringComparison.Ordinal)
                > 0)
            {
                return StreamControlFlags.EndOfStream;
            }

            // End of stream is tested first, so at most one flag is returned.
            if (header.IndexOf(Constants.ResetLiteral,
                    separatorIndex + 1,
                    Math.Min(Constants.ResetLiteral.Length, header.Length - separatorIndex - 1),
                    StringComparison.Ordinal)
                > 0)
            {
                return StreamControlFlags.Reset;
            }

            return StreamControlFlags.None;
        }

        /// <summary>
        /// The sequence number of the incoming message, used for ordering.
        /// </summary>
        public int SequenceNumber { get; set; }

        /// <summary>
        /// Flags for specifying a stream control message.
        /// </summary>
        public StreamControlFlags ControlFlags { get; set; }

        /// <summary>
        /// The original message encapsulated in the ordered message.
        /// </summary>
        public Models.ProtocolMessage Message { get; set; }

        public bool IsStartOfStream()
        {
            // Sequence 0 marks the first message of a stream.
            return SequenceNumber == 0;
        }
    }
}

using System;
using System.IO;

namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    /// <summary>
    /// A class that allows you to use a offset into a base stream, exposing the rest
    /// of the base stream from that offset through this stream.
    /// </summary>
    internal sealed class SubStream : Stream
    {
        /// <summary>
        /// Set to null after disposal of the base stream, so further use fails.
        /// </summary>
        private Stream _baseStream;

        private long _length;

        private long _position;

        private long _offset;

        private readonly bool _disposeStream;

        private const string ReadonlyExceptionMessage = "ReadOnly Stream";

        /// <summary>
        /// Create a new sub stream from the given base stream, starting at the given offset
        /// </summary>
        public SubStream(Stream baseStream, long offset, bool disposeBaseStream = true)
        {
            _baseStream = baseStream;
            // Length is everything from offset to the end of the base stream, e.g. base 1000
            // bytes, offset 200 gives 800.
            _length = baseStream.Length - offset;
            _offset = offset;
            // Seek to the offset of the stream to make ready for first read
            baseStream.Seek(offset, SeekOrigin.Begin);
            _disposeStream = disposeBaseStream;
        }

        /// <summary>
        /// Change the offset for the stream to a new position and update the length
        /// </summary>
        public long Offset
        {
            get => _offset;
            set
            {
                _offset = value;
                // Position is not adjusted here, so it now counts from the new offset without
                // moving the base stream.
                _length = _baseStream.Length - _offset;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Reads are capped so they never pass the end, e.g. 800 long at position 790 reads at
            // most 10 bytes.
            var remaining = _length - _position;

            // nothing left to read
            if (_length <= _position)
                return 0;

            // The base stream must not be moved by others between reads, since its own position is
            // used as is.
            var readCount = _baseStream.Read(buffer, offset, remaining < count ? (int)remaining : count);
            _position += readCount;
            return readCount;
        }
        
        #region Basic Overrides and Properties
        public override long Length => _length;

        public override bool CanRead => true;

        public override bool CanWrite => false;

        // well, really this can go both ways, but there are issues with backwards seeks.
        // so we'll just say no for best compatability.
        public override bool CanSeek => false;

        public override long Position
        {
            get => _position;
            set
            {
                // Moves the base stream too, keeping it at offset plus position.
                _baseStream.Position = value + _offset;
                _position = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // On finalization the base stream is left alone, since it may already be finalized.
            if (!disposing) 
                return;
            if (_baseStream == null || !_disposeStream)
                return;
            // Errors from disposing the base stream are swallowed so disposal never throws.
            try
            { 
                _baseStream.Dispose();
            }
            catch {}

            _baseStream = null;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // Only absolute seeks are supported; positions are relative to the offset.
            if (origin != SeekOrigin.Begin)
                throw new InvalidOperationException();

            Position = offset;
            return offset;
        }

        public override void SetLength(long value) => throw new NotImplementedException(ReadonlyExceptionMessage);
        public override void Flush() => throw new NotImplementedException(ReadonlyExceptionMessage);
        public override void Write(byte[] buffer, int offset, int count) => throw new NotImplementedException(ReadonlyExceptionMessage);

        #endregion
    }
}

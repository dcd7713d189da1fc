/*
 * Reads and writes ProtocolMessage values on a pipe, each framed by a protobuf base-128 length
 * prefix. Reading gathers bytes in a memory stream until a whole message is there, then
 * deserializes it. On Windows the pipe's message boundary decides when a message is whole;
 * elsewhere the parsed prefix decides. The helpers keep byte-mode reads from running past one
 * message, so the next read begins on a fresh prefix.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;
using ProtoBuf;

namespace Obrotro.CloudServices.SignalBus.Client.Pipe
{
    public static class PipeStreamExtensions
    {
        /// <summary>
        /// Message mode exists on Windows only; elsewhere the pipes run in byte mode and each message's own length prefix
        /// tells where it ends.
        /// </summary>
        public static PipeTransmissionMode TransmissionMode =>
            OperatingSystem.IsWindows() ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte;

        /// <summary>
        /// Returns null both at end of stream, shown by a zero-byte read, and on cancellation, so
        /// the result cannot tell the two apart. Other failures are logged and rethrown.
        /// </summary>
        public static async Task<ProtocolMessage> ReadMessageAsync(this PipeStream pipe, CancellationToken cancellationToken)
        {
            byte[] buffer = new byte[8192];

            using (var memoryStream = new MemoryStream())
            {
                try
                {
                    ProtocolMessage message;

                    do
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        int bytesRead = await pipe.ReadAsync(buffer, 0, NextReadSize(memoryStream, buffer.Length), cancellationToken).ConfigureAwait(false);

                        if (bytesRead == 0)
                        {
                            return null;
                        }

                        await memoryStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                    } while (!IsMessageComplete(pipe, memoryStream));

                    // Rewinds so the deserializer starts at the length prefix.
                    memoryStream.Position = 0;

                    message = Serializer.DeserializeWithLengthPrefix<ProtocolMessage>(memoryStream, PrefixStyle.Base128);

                    return message;
                }
                catch (OperationCanceledException)
                {
                    ClientEventSource.Log.Activity("Read message operation canceled.", 0);
                    return null;
                }
                catch (Exception ex)
                {
                    ClientEventSource.Log.Error($"Error reading from pipe: {ex}", string.Empty, 0);
                    throw;
                }
            }
        }

        private static bool IsMessageComplete(PipeStream pipe, MemoryStream read)
        {
            if (OperatingSystem.IsWindows())
            {
                return pipe.IsMessageComplete;
            }

            var length = FramedLength(read);
            // The message is complete once the buffered bytes reach prefix plus body. While the
            // prefix is partial, FramedLength gives -1 and reading continues.
            return length >= 0 && read.Length >= length;
        }

        /// <summary>
        /// In byte mode a read must not run into the next message: the prefix is read a byte at a time, then no more than
        /// the rest of the message.
        /// </summary>
        private static int NextReadSize(MemoryStream read, int bufferSize)
        {
            if (OperatingSystem.IsWindows())
            {
                return bufferSize;
            }

            var length = FramedLength(read);
            // Example: with one byte 0x05 buffered, FramedLength gives 6, so the next read asks
            // for at most 5 bytes, exactly the rest of this message.
            return length < 0 ? 1 : (int)Math.Min(bufferSize, length - read.Length);
        }

        /// <summary>
        /// The length of prefix and message together, from the base-128 length prefix read so far; -1 while the prefix is
        /// incomplete.
        /// </summary>
        private static long FramedLength(MemoryStream read)
        {
            var bytes = read.GetBuffer();
            long length = 0;
            // Stops after five bytes, the most a varint needs for a 32-bit length; a longer prefix
            // yields -1.
            for (int i = 0; i < read.Length && i < 5; i++)
            {
                // Each byte adds its low seven bits, least significant group first, and a clear
                // high bit marks the last prefix byte. Example: 0x96 0x01 gives 22 + 128 = 150,
                // returned as 2 + 150 = 152.
                length |= (long)(bytes[i] & 0x7f) << (7 * i);
                if ((bytes[i] & 0x80) == 0)
                {
                    return i + 1 + length;
                }
            }

            return -1;
        }

        public static async Task WriteMessageAsync(this PipeStream pipe, ProtocolMessage message, CancellationToken cancellationToken)
        {
            using (var memoryStream = new MemoryStream())
            {
                try
                {
                    // Prefix and body go out in a single write, which in message mode becomes one
                    // pipe message that ReadMessageAsync reads back whole.
                    Serializer.SerializeWithLengthPrefix(memoryStream, message, PrefixStyle.Base128);
                    byte[] buffer = memoryStream.ToArray();
                    await pipe.WriteAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false);
                    await pipe.FlushAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ClientEventSource.Log.Error($"Error writing to pipe: {ex}", string.Empty, 0);
                    throw;
                }
            }
        }
    }
}

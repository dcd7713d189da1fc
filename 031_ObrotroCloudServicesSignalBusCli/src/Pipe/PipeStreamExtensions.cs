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
                        int bytesRead = await pipe.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false);

                        if (bytesRead == 0)
                        {
                            return null;
                        }

                        await memoryStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                    } while (!pipe.IsMessageComplete);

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

        public static async Task WriteMessageAsync(this PipeStream pipe, ProtocolMessage message, CancellationToken cancellationToken)
        {
            using (var memoryStream = new MemoryStream())
            {
                try
                {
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

/*
 * Reads one complete binary WebSocket message into a pooled stream, which may take several
 * receives. It then extracts the protobuf transaction id for tagging. The message is returned with
 * its stream rewound.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    internal static class WebSocketMessageHandler
    {
        private const int TransactionIdField = 1;

        /// <summary>
        /// Each ReceiveAsync fills at most buffer.Length bytes. For example, a 10,000-byte message
        /// with a 4,096-byte buffer takes three receives of 4,096, 4,096 and 1,808 bytes, and only
        /// the last has EndOfMessage.
        /// </summary>
        public static async Task<WebSocketMessage> ReadMessage(WebSocket socket, byte[] buffer, int connectionId, CancellationToken cancel)
        {
            MemoryStream stream = null;
            try
            {
                stream = SharedMemoryPool.GetStream(); // must dispose if we get an exception
                var receiveResult = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel).ConfigureAwait(false);
                ClientEventSource.Log.TransportReceive(connectionId, receiveResult);

                var message = GetMessage(receiveResult, buffer, stream);
                while (message == null)
                {
                    receiveResult = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel).ConfigureAwait(false);
                    ClientEventSource.Log.TransportReceive(connectionId, receiveResult);

                    message = GetMessage(receiveResult, buffer, stream);
                }

                return message;
            }
            catch (Exception)
            {
                // Covers cancellation, socket failures and unsupported frame types, so the pooled
                // stream is released on every exceptional path.
                stream?.Dispose();
                throw;
            }
        }

        private static WebSocketMessage GetMessage(WebSocketReceiveResult receiveResult, byte[] receiveBuffer, Stream resultStream)
        {
            switch (receiveResult.MessageType)
            {
                case WebSocketMessageType.Close:
                    // A close frame yields the shared Close instance, and the bytes collected so
                    // far are not returned.
                    return WebSocketMessage.Close;
                case WebSocketMessageType.Text:
                    throw new NotSupportedException("Text-mode WebSockets are not supported.");
                case WebSocketMessageType.Binary:
                    // Appends each fragment at the stream's current end. A null return tells
                    // ReadMessage to keep receiving.
                    resultStream.Write(receiveBuffer, 0, receiveResult.Count);

                    if (receiveResult.EndOfMessage)
                    {
                        // The id is read from the start of the message, and the stream is rewound
                        // again so consumers see the full payload.
                        resultStream.Seek(0, SeekOrigin.Begin);
                        var transactionId = ReadTransactionId(resultStream);
                        resultStream.Seek(0, SeekOrigin.Begin);
                        return new WebSocketMessage(receiveResult.MessageType, transactionId, resultStream);
                    }

                    return null;
                default:
                    throw new InvalidOperationException("Unknown WebSockets message type.");
            }
        }

        /// <summary>
        /// Scans top-level protobuf fields until it finds field 1 and returns it as a string,
        /// skipping others. For fields 2 then 1 with "abc", it skips 2 and returns "abc". It
        /// returns null when the stream ends first, since ReadFieldHeader then yields 0.
        /// </summary>
        private static string ReadTransactionId(Stream messageStream)
        {
            using (var state = ProtoReader.State.Create(messageStream, RuntimeTypeModel.Default))
            {
                int fieldNumber;
                while ((fieldNumber = state.ReadFieldHeader()) > 0)
                {
                    if (fieldNumber == TransactionIdField)
                    {
                        return state.ReadString();
                    }

                    state.SkipField();
                }
            }

            return null;
        }
    }
}

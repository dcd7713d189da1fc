/*
 * A received WebSocket message as a type, a transaction id and a payload stream that it disposes
 * by default. The static Close and Empty instances are shared, so they don't dispose their
 * payloads.
 */
using System;
using System.IO;
using System.Net.WebSockets;

namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    public sealed class WebSocketMessage : IDisposable
    {
        public WebSocketMessage(WebSocketMessageType messageType, string transactionId, Stream payload)
            : this(messageType, transactionId, payload, true)
        {
        }

        private WebSocketMessage(WebSocketMessageType messageType, string transactionId, Stream payload, bool disposePayload)
        {
            MessageType = messageType;
            // A missing transaction id is replaced by a fresh GUID string, so TransactionId is
            // never null.
            TransactionId = transactionId ?? Guid.NewGuid().ToString();
            Payload = payload;
            _disposePayload = disposePayload;
        }

        public WebSocketMessageType MessageType { get; }

        public string TransactionId { get; }

        public Stream Payload { get; }

        public void Dispose()
        {
            if (_disposePayload)
            {
                Payload?.Dispose();
            }
        }

        /// <summary>
        /// False only for the shared static instances, where disposing must not close a stream that
        /// other holders still use.
        /// </summary>
        private readonly bool _disposePayload;

        public static WebSocketMessage Close = new WebSocketMessage(WebSocketMessageType.Close, string.Empty, null, false);

        public static WebSocketMessage Empty = new WebSocketMessage(WebSocketMessageType.Binary, string.Empty, Stream.Null, false);
    }
}

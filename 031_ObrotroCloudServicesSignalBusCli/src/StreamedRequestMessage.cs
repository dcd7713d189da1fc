/*
 * Captures one incoming streamed request. Its identity fields come from the originating message
 * context, and its headers are copied so that edits to this message don't reach the origin's
 * dictionary. The payload is a RequestStream over pooled buffers, which the owner must dispose.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Protocol.Streams;
using Obrotro.CloudServices.SignalBus.Client.Streams;
using Microsoft.IO;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class StreamedRequestMessage : IDisposable
    {
        internal StreamedRequestMessage(OriginMessageContext origin)
        {
            MessageId = origin.MessageId;
            TransactionId = origin.TransactionId;
            SenderId = origin.SenderId;
            Namespace = origin.Namespace;

            // A null origin header map becomes an empty dictionary, so Headers is never null for
            // readers.
            Headers = origin.Headers != null
                ? new Dictionary<string, string>(origin.Headers)
                : new Dictionary<string, string>(0);

            Payload = new RequestStream(SharedMemoryPool.GetBufferPool());
        }

        public string MessageId { get; }

        public string TransactionId { get; }

        public string SenderId { get; }

        public string Namespace { get; }

        public IDictionary<string, string> Headers { get; }

        public RequestStream Payload { get; }

        public void Dispose()
        {
            Payload?.Dispose();
        }
    }
}

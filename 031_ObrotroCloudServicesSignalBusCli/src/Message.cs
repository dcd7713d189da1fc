/*
 * Client-side message with headers and a payload. It can be built from a received protocol
 * message, copying its ids and headers, or from headers and payload alone. The internal
 * MessageHeaders class names a stream header key.
 */
using Obrotro.CloudServices.SignalBus.Client.Models;
using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class Message
    {
        public Message(ProtocolMessage origin)
        {
            MessageId = origin.MessageId;
            TransactionId = origin.TransactionId;
            SenderId = origin.SenderId;
            Namespace = origin.Namespace;
            if (origin.Headers != null)
            {
                // Headers are copied into a new dictionary, so later changes on either side do not
                // reach the other.
                Headers = new Dictionary<string, string>(origin.Headers);
            }
            else
            {
                Headers = new Dictionary<string, string>(0);
            }
            // The payload array is shared by reference, not copied.
            Payload = origin.Payload;
        }

        public Message() : this(System.Array.Empty<byte>())
        {
        }

        public Message(byte[] payload) : this(new Dictionary<string, string>(0), payload)
        {
        }

        /// <summary>
        /// The headers dictionary is stored as given, and MessageId, TransactionId, SenderId and
        /// Namespace stay null for messages built this way.
        /// </summary>
        public Message(IDictionary<string, string> headers, byte[] payload)
        {
            Headers = headers;
            Payload = payload;
        }
        public string MessageId { get; }
        public string TransactionId { get; }
        public string SenderId { get; }
        public string Namespace { get; }
        public IDictionary<string, string> Headers { get; }
        public byte[] Payload { get; }
    }

    internal static class MessageHeaders
    {
        public static readonly string Stream = "X-CC-Stream";
    }
}

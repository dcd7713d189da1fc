using System.Collections.Generic;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// What a reply needs to know about the request it answers: its ids, the sender to answer
    /// and the namespace it came in on.
    /// </summary>
    public sealed class OriginMessageContext
    {
        public OriginMessageContext(ProtocolMessage origin)
        {
            MessageId = origin.MessageId;
            TransactionId = origin.TransactionId;
            SenderId = origin.SenderId;
            Namespace = origin.Namespace;
            Headers = origin.Headers;
        }

        public string MessageId { get; }

        public string TransactionId { get; }

        public string SenderId { get; }

        public string Namespace { get; }

        public IDictionary<string, string> Headers { get; }
    }
}

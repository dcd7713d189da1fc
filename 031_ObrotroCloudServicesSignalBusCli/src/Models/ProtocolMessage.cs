/*
 * Defines the protobuf-serialized message exchanged with the broker. The ProtoMember numbers, not
 * the property names or their order, fix the wire format, so changing a number breaks
 * compatibility with peers that use the old one.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Obrotro.CloudServices.SignalBus.Client.Models
{
    /// <summary>
    /// SignalBus Connect protocol message container
    /// </summary>
    [ProtoContract]
    public class ProtocolMessage
    {
        [ProtoMember(1)]
        public string TransactionId { get; set; }

        [ProtoMember(2)]
        public string SenderId { get; set; }

        [ProtoMember(3)]
        public string MessageId { get; set; }

        [ProtoMember(4)]
        public IDictionary<string, string> Headers { get; set; }

        [ProtoMember(5)]
        public byte[] Payload { get; set; }

        [ProtoMember(6)]
        public string Namespace { get; set; }
    }
}

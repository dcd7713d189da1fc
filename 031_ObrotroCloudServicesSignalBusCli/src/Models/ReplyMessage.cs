using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Client.Models
{
    /// <summary>
    /// Headers and payload of a reply; the reply context adds the ids of the request it answers.
    /// </summary>
    public sealed class ReplyMessage
    {
        public ReplyMessage(IDictionary<string, string> headers, byte[] payload)
        {
            Headers = headers ?? new Dictionary<string, string>(0);
            Payload = payload;
        }

        public IDictionary<string, string> Headers { get; }

        public byte[] Payload { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Sends a reply back to the sender of one request. The reply keeps the request's message and
    /// transaction ids and is addressed to the sender's id, which the server routes to that
    /// connection.
    /// </summary>
    public sealed class ReplyContext
    {
        private readonly OriginMessageContext _origin;
        private readonly Func<ProtocolMessage, Task> _send;

        internal ReplyContext(OriginMessageContext origin, Func<ProtocolMessage, Task> send)
        {
            _origin = origin ?? throw new ArgumentNullException(nameof(origin));
            _send = send ?? throw new ArgumentNullException(nameof(send));
        }

        public async Task SendAsync(ReplyMessage reply)
        {
            if (reply == null)
            {
                throw new ArgumentNullException(nameof(reply));
            }

            var message = new ProtocolMessage
            {
                TransactionId = _origin.TransactionId,
                MessageId = _origin.MessageId,
                Namespace = _origin.SenderId,
                Headers = new Dictionary<string, string>(reply.Headers),
                Payload = reply.Payload ?? Array.Empty<byte>()
            };

            await _send(message).ConfigureAwait(false);
            ClientEventSource.Log.ConnectionResponseSent(_origin.TransactionId);
        }
    }
}

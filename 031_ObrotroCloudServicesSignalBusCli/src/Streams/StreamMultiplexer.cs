using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client.Streams
{
    /// <summary>
    /// The open stream sessions of one connection, keyed by message id. A session leaves when it
    /// has sent its reply, or when it was idle past the session timeout.
    /// </summary>
    internal sealed class StreamMultiplexer
    {
        private readonly ConcurrentDictionary<string, StreamSession> _sessions = new ConcurrentDictionary<string, StreamSession>(StringComparer.Ordinal);
        private readonly ISignalBusStreamingConnection _connection;
        private readonly TimeSpan _sessionTimeout;

        public StreamMultiplexer(ISignalBusStreamingConnection connection, TimeSpan sessionTimeout)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _sessionTimeout = sessionTimeout;
        }

        /// <summary>
        /// False when a session for the request's message id is already open.
        /// </summary>
        public bool TryCreate(ProtocolMessage request, out StreamSession session)
        {
            if (request.MessageId == null)
            {
                throw new InvalidOperationException("Malformed streaming message. Missing message id.");
            }

            var created = false;
            session = _sessions.GetOrAdd(request.MessageId, _ =>
            {
                created = true;
                return new StreamSession(this, _connection, request, _sessionTimeout);
            });

            if (!created)
            {
                session = null;
            }

            return created;
        }

        public bool TryGet(string messageId, out StreamSession session)
        {
            session = null;
            return messageId != null && _sessions.TryGetValue(messageId, out session);
        }

        internal void Remove(StreamSession session)
        {
            _sessions.TryRemove(new KeyValuePair<string, StreamSession>(session.MessageId, session));
        }
    }
}

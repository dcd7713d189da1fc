/*
 * Adapts the base connection for streamed traffic. It marks the connection as streaming through a
 * request header. Each incoming protocol message is parsed as an ordered stream message and handed
 * to a per-stream session from a StreamMultiplexer. A start-of-stream message creates and starts a
 * session, and any later message is routed to the session found by its MessageId. Errors are
 * logged and reported through OnError instead of propagating to the receive path.
 */
using Obrotro.CloudServices.Protocol.Streams;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Streams;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class SignalBusStreamingConnection : SignalBusConnectionBase, ISignalBusStreamingConnection
    {
        private readonly StreamMultiplexer _sessions;

        public SignalBusStreamingConnection(StreamingConnectionParameters parameters, Func<StreamedMessage, Task> onReceive, ISignalBusTransportFactory signalBusTransportFactory = null)
            : base(parameters, signalBusTransportFactory)
        {
            // A null callback fails construction at once, before the multiplexer is created.
            Received = onReceive ?? throw new ArgumentNullException(nameof(onReceive));
            // The multiplexer gets this connection and the session timeout from the parameters,
            // which defaults to two minutes when none was given.
            _sessions = new StreamMultiplexer(this, parameters.SessionTimeout);
        }

        protected override IDictionary<string, string> GetHeaders()
        {
            return new Dictionary<string, string>
            {
                [SignalBusHeaders.StreamingMode] = "true"
            };
        }

        public Func<StreamedMessage, Task> Received { get; }

        /// <summary>
        /// Always returns the completed TaskHelper.Empty task, so receive failures never fault the
        /// returned task and surface only through the log and OnError.
        /// </summary>
        protected override Task OnMessageReceived(ProtocolMessage request)
        {
            try
            {
                var message = OrderedStreamMessage.CreateFrom(request);
                StreamSession session;

                if (message.IsStartOfStream())
                {
                    // A second start-of-stream for an id that already has a session fails
                    // TryCreate and is treated as an error rather than restarting the session.
                    if (!_sessions.TryCreate(request, out session))
                    {
                        throw new SignalBusException("Received duplicate start-of-stream messages.");
                    }

                    // The session is started before the opening message is delivered to it, so the
                    // start-of-stream message itself also reaches OnReceive below.
                    session.Start();
                }
                else if (!_sessions.TryGet(request.MessageId, out session))
                {
                    throw new SignalBusException("Received out-of-session stream message.");
                }

                session.OnReceive(message);
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.ConnectionReceiveError(ex, request.TransactionId, ConnectionId);
                OnError(ex);
            }

            return TaskHelper.Empty;
        }
    }
}

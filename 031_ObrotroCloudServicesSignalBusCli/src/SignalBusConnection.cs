using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Request/reply connection: each received message is handed to the callback, and the message
    /// it returns is sent back to the sender. A null result sends no reply.
    /// </summary>
    public sealed class SignalBusConnection : SignalBusConnectionBase
    {
        public SignalBusConnection(ConnectionParameters parameters, Func<ReceivedMessageParameters, Task<Message>> onReceive, ISignalBusTransportFactory signalBusTransportFactory = null)
            : base(parameters, signalBusTransportFactory)
        {
            Received = onReceive ?? throw new ArgumentNullException(nameof(onReceive));
        }

        public Func<ReceivedMessageParameters, Task<Message>> Received { get; }

        /// <summary>
        /// Each request runs on its own, so a slow callback does not hold up later messages.
        /// </summary>
        protected override Task OnMessageReceived(ProtocolMessage request)
        {
            Task.Run(() => HandleRequestAsync(request)).Forget();
            return TaskHelper.Empty;
        }

        private async Task HandleRequestAsync(ProtocolMessage request)
        {
            try
            {
                // Only a request that names its sender can be answered.
                var reply = string.IsNullOrEmpty(request.SenderId)
                    ? null
                    : new ReplyContext(new OriginMessageContext(request), SendAsync);
                var parameters = new ReceivedMessageParameters(new Message(request), reply);

                ClientEventSource.Log.UserCallbackStart(request.TransactionId);
                var response = await Received(parameters).ConfigureAwait(false);
                ClientEventSource.Log.UserCallbackStop(request.TransactionId);

                if (response != null && reply != null)
                {
                    await reply.SendAsync(new ReplyMessage(response.Headers, response.Payload)).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.ConnectionReceiveError(ex, request.TransactionId, ConnectionId);
                OnError(ex);
            }
        }
    }
}

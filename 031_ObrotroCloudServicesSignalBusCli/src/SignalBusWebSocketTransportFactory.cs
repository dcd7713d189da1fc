/*
 * Builds a WebSocketTransport from the connection parameters. It passes the address, the reconnect
 * jitter, the connection id and the raw WebSocket message callback, plus a fixed one-minute time
 * span.
 */
using System;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Transport;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public class SignalBusWebSocketTransportFactory : ISignalBusTransportFactory
    {
        public ISignalBusTransport Create(ConnectionParameters parameters, int connectionId, Func<ProtocolMessage, System.Threading.Tasks.Task> onMessageReceived, Func<WebSocketMessage, System.Threading.Tasks.Task> onReceived)
        {
            return new WebSocketTransport(parameters.Address, TimeSpan.FromMinutes(1), parameters.ReconnectExtraJitter, onReceived, connectionId);
        }
    }
}

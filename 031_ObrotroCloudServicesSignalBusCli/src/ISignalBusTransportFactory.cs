using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Transport;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Represents a factory which can create new signal bus instances
    /// </summary>
    public interface ISignalBusTransportFactory
    {
        /// <summary>
        /// Creates a new <see cref="ISignalBusTransport"/>
        /// </summary>
        /// <param name="parameters">The connection parameters to use</param>
        /// <param name="connectionId">The unique identifier for the connection to create.</param>
        /// <param name="onMessageReceived">An action which when invoked with a ProtocolMethod object, will fully process it.</param>
        /// <param name="onReceived">Event handler for receiving raw Websocket messages.</param>
        /// <returns>The ISignalBusTransport which is created.</returns>
        ISignalBusTransport Create(
            ConnectionParameters parameters,
            int connectionId,
            Func<ProtocolMessage, Task> onMessageReceived,
            Func<WebSocketMessage, Task> onReceived);
    }
}

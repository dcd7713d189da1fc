/*
 * Builds a connection for a topic and attaches two callbacks: one for received protocol messages
 * and one for when the connection stops.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IClientConnectionFactory
    {
        IClientConnection CreateClientConnection(
            string topic,
            string connectionId,
            Func<ProtocolMessage, Task> onReceived,
            Func<Task> onStop);
    }
}

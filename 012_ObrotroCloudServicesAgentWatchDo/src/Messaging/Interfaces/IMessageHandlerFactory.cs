/*
 * Picks the message handler for a given message type, before ProcessMessage is called.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces
{
    public interface IMessageHandlerFactory
    {
        IMessageHandler CreateMessageProcessor(MessageType messageType);
    }
}

/*
 * Processes one edge server message asynchronously and returns its resulting status; handlers are
 * obtained from IMessageHandlerFactory by message type.
 */
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces
{
    public interface IMessageHandler
    {
        Task<EdgeServerMessageStatus> ProcessMessage(EdgeServerMessage edgeServerMessage,
            CancellationToken cancellationToken);
    }
}

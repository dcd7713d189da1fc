using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe
{
    /// <summary>
    /// Answers the requests of the message types it claims. The handler fills its answer into the request message,
    /// which is then written back as the reply.
    /// </summary>
    public interface IMessageHandler
    {
        bool CanHandle(MessageType messageType);

        Task HandleMessage(Message message);
    }
}

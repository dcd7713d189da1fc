using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers
{
    /// <summary>
    /// Answers a ping by sending it back unchanged: the reply itself shows that the service is running.
    /// </summary>
    public class DefaultPingMessageHandler : IMessageHandler
    {
        public bool CanHandle(MessageType messageType) => messageType == MessageType.Ping;

        public virtual Task HandleMessage(Message message) => Task.CompletedTask;
    }
}

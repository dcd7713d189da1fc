using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers
{
    /// <summary>
    /// Answers a connectivity check. A service without checks of its own answers with an empty result list; a derived
    /// handler fills in its checks.
    /// </summary>
    public class DefaultConnectivityCheckMessageHandler : IMessageHandler
    {
        public bool CanHandle(MessageType messageType) => messageType == MessageType.ConnectivityCheck;

        public virtual Task HandleMessage(Message message)
        {
            message.ConnectivityCheckResults = new ConnectivityCheckResults();
            return Task.CompletedTask;
        }
    }
}

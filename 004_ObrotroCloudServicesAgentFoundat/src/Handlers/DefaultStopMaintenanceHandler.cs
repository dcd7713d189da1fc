using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers
{
    /// <summary>
    /// For a service with nothing to resume after maintenance: the request is acknowledged at once by sending it back.
    /// </summary>
    public class DefaultStopMaintenanceHandler : IMessageHandler
    {
        public bool CanHandle(MessageType messageType) => messageType == MessageType.StopMaintenance;

        public virtual Task HandleMessage(Message message) => Task.CompletedTask;
    }
}

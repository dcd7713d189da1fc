using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers
{
    /// <summary>
    /// For a service with no work to finish before maintenance: the request is acknowledged at once by sending it back.
    /// </summary>
    public class DefaultStartMaintenanceHandler : IMessageHandler
    {
        public bool CanHandle(MessageType messageType) => messageType == MessageType.StartMaintenance;

        public virtual Task HandleMessage(Message message) => Task.CompletedTask;
    }
}

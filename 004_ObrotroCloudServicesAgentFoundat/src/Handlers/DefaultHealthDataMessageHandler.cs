using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers
{
    /// <summary>
    /// Answers a health-data request. A service without health data answers with an empty result list; a derived
    /// handler fills in its data points.
    /// </summary>
    public class DefaultHealthDataMessageHandler : IMessageHandler
    {
        public bool CanHandle(MessageType messageType) => messageType == MessageType.HealthData;

        public virtual Task HandleMessage(Message message)
        {
            message.HealthDataResults = new HealthDataResults();
            return Task.CompletedTask;
        }
    }
}

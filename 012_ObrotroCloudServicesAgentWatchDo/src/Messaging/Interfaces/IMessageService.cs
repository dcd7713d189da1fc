/*
 * Processes pending messages as one cancellable async task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces
{
    interface IMessageService
    {
        Task ProcessMessages(CancellationToken cancellationToken);
    }
}

/*
 * Starts maintenance, reporting with a bool whether it began, and stops it again, both
 * asynchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers
{
    interface IMaintenanceHandler
    {
        Task<bool> StartMaintenanceAsync(CancellationToken cancellationToken);
        Task StopMaintenanceAsync(CancellationToken cancellationToken);
    }
}

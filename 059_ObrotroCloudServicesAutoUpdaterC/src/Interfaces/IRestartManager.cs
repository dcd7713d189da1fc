/*
 * Declares restart handling: checking whether a restart is pending and asynchronously restarting
 * when required or forced.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AutoUpdater.Core.Interfaces
{
    public interface IRestartManager
    {
        Task<bool> RestartMachineIfRequired(string message, string logMessage, CancellationToken cancellationToken, bool force = false);

        bool IsRestartPending();
    }
}

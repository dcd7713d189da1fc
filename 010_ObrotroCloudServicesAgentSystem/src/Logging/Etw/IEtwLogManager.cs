using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem.Logging.Etw
{
    /// <summary>
    /// Keeps the local log of the agent system within bounds while the service runs.
    /// </summary>
    public interface IEtwLogManager
    {
        /// <summary>
        /// Runs until the token is cancelled.
        /// </summary>
        Task StartAsync(CancellationToken cancellationToken);
    }
}

/*
 * Contract for starting plugin log handling under a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    public interface IPluginLogManager
    {
        Task StartAsync(CancellationToken cancellationToken);
    }
}

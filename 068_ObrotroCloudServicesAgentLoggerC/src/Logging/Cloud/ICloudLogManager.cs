/*
 * Contract for starting the cloud log upload work with a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Cloud
{
    public interface ICloudLogManager
    {
        Task StartAsync(CancellationToken cancellationToken);
    }
}

using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.Wcf
{
    /// <summary>
    /// Exposes a service interface from a given service path
    /// </summary>
    public interface IServiceEndpointHost
    {
        /// <summary>
        /// Start the service host asynchronously
        /// </summary>
        Task StartAsync(AgentWatchDogMode mode, CancellationToken cancellation);
        /// <summary>
        /// Builds or rebuilds the host for one service path and reports the outcome.
        /// </summary>
        Task<RecreateServiceHostResult> CreateServiceHostAsync(string servicePath);
        /// <summary>
        /// Stop the service host
        /// </summary>
        void Stop();
        /// <summary>
        /// Stop the service host with specified timeout
        /// </summary>
        void Stop(TimeSpan timeout);
    }
}

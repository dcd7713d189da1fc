using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public interface IHealthDataService : IDisposable
    {
        /// <summary>
        /// Call CanEnqueue first to check without enqueuing. Enqueue returns false if the job was
        /// not queued.
        /// </summary>
        bool Enqueue(HealthDataRequestJob job);
        bool CanEnqueue(HealthDataRequestJob job);
        /// <summary>
        /// Runs the connectivity checks now and returns them as health data, without posting them.
        /// </summary>
        Task<ConnectorHealthDataModel> LocalConnectivityCheck(CancellationToken cancellationToken);
    }
}

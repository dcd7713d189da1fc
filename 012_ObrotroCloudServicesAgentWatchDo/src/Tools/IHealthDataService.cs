using Obrotro.CloudServices.WindowsService;
using System;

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
    }
}

using System;
using System.Threading;

namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    /// <summary>
    /// Background publisher of health data, controlled by Start and Stop.
    /// </summary>
    public interface IHealthDataService : IDisposable
    {
        /// <summary>
        /// Starts background task for to publish health data.
        /// </summary>
        void Start(CancellationToken cancellationToken);

        /// <summary>
        /// Stops the publication process of health data.
        /// </summary>
        void Stop();
    }
}

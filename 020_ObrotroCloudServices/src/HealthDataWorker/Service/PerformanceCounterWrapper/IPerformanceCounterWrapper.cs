/*
 * Disposable counter handle whose NextValue call yields each float reading.
 */
using System;

namespace Obrotro.CloudServices.HealthDataWorker.Service.PerformanceCounterWrapper
{
    public interface IPerformanceCounterWrapper : IDisposable
    {
        float NextValue();
    }
}

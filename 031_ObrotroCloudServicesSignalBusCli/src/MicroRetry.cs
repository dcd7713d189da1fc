/*
 * Computes a doubling delay for retry attempts and returns a task that completes after it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public static class MicroRetry
    {
        public static Task ExponentialDelay(int baseInterval, int iteration, int maxInterval = int.MaxValue, CancellationToken cancel = default)
        {
            if (iteration <= 1)
            {
                return TaskHelper.Empty;
            }
            // For example, baseInterval 100 and iteration 4 give 1<<3 = 8 × 100 = 800 ms, capped
            // at maxInterval. The shift is limited to 31, and the long product cannot overflow
            // before the cap is applied.
            var delayMs = (int)Math.Min((1L << Math.Min(iteration - 1, 31)) * baseInterval, maxInterval);
            return Task.Delay(delayMs, cancel);
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    /// <summary>
    /// Runs an async action on a fixed timer interval until stopped or disposed.
    /// </summary>
    sealed class PeriodicalTaskExecutor : IDisposable
    {
        private readonly System.Timers.Timer _timer;

        public PeriodicalTaskExecutor(Func<CancellationToken, Task> action, TimeSpan waitSpan, CancellationToken cancellationToken)
        {
            _timer = new System.Timers.Timer(waitSpan.TotalMilliseconds);
            // This async void handler lets a slow action overlap the next tick, and any exception
            // it throws goes unobserved.
            _timer.Elapsed += async (e,  a) => await action(cancellationToken).ConfigureAwait(false);
        }

        public void Start()
        {
            _timer.Enabled = true;
        }
        public void Stop()
        {
            _timer.Enabled = false;
        }

        /// <summary>
        /// Stopping first keeps new ticks from firing while the timer is being disposed.
        /// </summary>
        public void Dispose()
        {
            Stop();
            _timer.Dispose();
        }
    }
}

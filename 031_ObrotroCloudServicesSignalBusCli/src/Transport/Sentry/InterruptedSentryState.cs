/*
 * Interrupted state: Enter starts a loop that waits an exponentially growing delay and then asks
 * the health function. A healthy answer calls Reset on the sentry, and too many failures call
 * Break. Exit cancels the token source that the loop checks and passes to each delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Transport.Sentry
{
    internal sealed class InterruptedSentryState : ISentryState
    {
        private const int BreakAfterAttempts = 10;

        private readonly TransportSentry _sentry;
        private readonly Func<bool> _isHealthyFunc;
        private Task _monitor;
        private readonly CancellationTokenSource _exitCts = new CancellationTokenSource();
        
        public InterruptedSentryState(ISentryState previous, TransportSentry sentry, Func<bool> isHealthyFunc)
        {
            // Always a fresh completion source, which a later broken state carries on and a
            // flowing state completes.
            FlowCompletion = new TaskCompletionSource<object>();
            // Refused when already interrupted or broken, so an interruption never downgrades a
            // broken sentry or restarts a running monitor.
            ShouldTransition = previous == null
                || (previous.State != SentryState.Interrupted && previous.State != SentryState.Broken);
            _sentry = sentry;
            _isHealthyFunc = isHealthyFunc;
        }

        public SentryState State { get; } = SentryState.Interrupted;

        public void Enter()
        {
            _monitor = ScheduleNextTransition();
        }

        private async Task ScheduleNextTransition()
        {
            try
            {
                // Attempt starts at 1 and the break test runs after the health check, so Break
                // happens only on attempt 11, after eleven unhealthy checks in a row.
                var attempt = 1;
                while (!_exitCts.IsCancellationRequested)
                {
                    await MicroRetry.ExponentialDelay(500, attempt, 10000, _exitCts.Token)
                                .ConfigureAwait(false);
                    if (_isHealthyFunc())
                    {
                        _sentry.Reset();
                        break;
                    }

                    if (attempt > BreakAfterAttempts)
                    {
                        _sentry.Break();
                        break;
                    }

                    ++attempt;
                }
            }
            catch (OperationCanceledException)
            {
                // It's okay if the monitor is canceled.
            }
            finally
            {
                _monitor = null;
            }
        }

        public void Exit()
        {
            _exitCts.Cancel();
            _monitor = null;
        }

        public bool ShouldTransition { get; }
        public TaskCompletionSource<object> FlowCompletion { get; }
    }
}

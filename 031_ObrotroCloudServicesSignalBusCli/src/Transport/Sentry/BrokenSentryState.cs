/*
 * Keeps a sentry in its broken state and polls for recovery: Enter starts a loop that every 30
 * seconds asks the health function and, on the first healthy answer, calls Reset on the sentry to
 * move it back to flowing. Exit cancels the loop's token source, which the loop checks before each
 * wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Transport.Sentry
{
    internal sealed class BrokenSentryState : ISentryState
    {
        private const int RestoreCheckIntervalMs = 30000;

        private readonly TransportSentry _sentry;
        private readonly Func<bool> _isHealthyFunc;
        private Task _monitor;
        private readonly CancellationTokenSource _exitCts = new CancellationTokenSource();

        public BrokenSentryState(ISentryState previous, TransportSentry sentry, Func<bool> isHealthyFunc)
        {
            // Keeps the previous state's completion source unless there is none or the previous
            // state was flowing, so callers waiting since an interruption are still released when
            // flow returns.
            FlowCompletion = previous?.FlowCompletion == null || previous.State == SentryState.Flowing
                ? new TaskCompletionSource<object>()
                : previous.FlowCompletion;
            // False when already broken, so a repeated Break is ignored.
            ShouldTransition = previous == null || previous.State != SentryState.Broken;
            _sentry = sentry;
            _isHealthyFunc = isHealthyFunc;
        }

        public SentryState State { get; } = SentryState.Broken;

        public void Enter()
        {
            _monitor = ScheduleRestore();
        }

        private async Task ScheduleRestore()
        {
            try
            {
                while (!_exitCts.IsCancellationRequested)
                {
                    await Task.Delay(RestoreCheckIntervalMs).ConfigureAwait(false);
                    if (_isHealthyFunc())
                    {
                        _sentry.Reset();
                        break;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Breaking means the transport was completely closed,
                // There's no more work to do at that point.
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

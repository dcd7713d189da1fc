/*
 * Flowing state: entering it completes the completion source carried over from the previous state,
 * which releases callers awaiting flow; a flowing-to-flowing transition is refused.
 */
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Transport.Sentry
{
    internal sealed class FlowingSentryState : ISentryState
    {
        public FlowingSentryState(ISentryState previous)
        {
            FlowCompletion = previous?.FlowCompletion;
            ShouldTransition = previous == null || previous.State != SentryState.Flowing;
        }

        public SentryState State => SentryState.Flowing;

        public void Enter()
        {
            // Null when there is no previous state.
            FlowCompletion?.TrySetResult(null);
        }

        public void Exit() { }

        public bool ShouldTransition { get; }
        public TaskCompletionSource<object> FlowCompletion { get; }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client.Transport.Sentry
{
    /// <summary>
    /// Provides facilities for observing the state of a <see cref="ISignalBusTransport"/>.
    /// </summary>
    public sealed class TransportSentry : IDisposable
    {
        private readonly CancellationTokenSource _shutdownCts = new CancellationTokenSource();
        private readonly Func<bool> _isHealthyFunc;

        /// <summary>
        /// Starts as Flowing with no completion source, so Flowing() returns at once.
        /// </summary>
        private ISentryState _state = new FlowingSentryState(null);

        public SentryState State => Volatile.Read(ref _state).State;
        public bool IsFlowing => State == SentryState.Flowing;
        public bool IsInterrupted => State == SentryState.Interrupted;
        public bool IsBroken => State == SentryState.Broken;

        public Action OnInterrupted { get; set; }
        public Action OnBroken { get; set; }
        public Action OnFlowing { get; set; }

        /// <summary>
        /// Completes when the state becomes Flowing. If the token is cancelled first, this returns
        /// normally instead of throwing, so callers should check IsFlowing afterwards.
        /// </summary>
        public async Task Flowing(CancellationToken cancel = default(CancellationToken))
        {
            var currentState = Volatile.Read(ref _state);
            if (currentState.State == SentryState.Flowing)
            {
                return;
            }

            // Broken keeps Interrupted's source, so one task covers the whole outage.
            var flowCompletion = currentState.FlowCompletion?.Task;
            if (flowCompletion == null || flowCompletion.IsCompleted)
            {
                // The sentry is flowing.
                return;
            }

            if (!cancel.CanBeCanceled)
            {
                await flowCompletion.ConfigureAwait(false);
                return;
            }

            var cancelTcs = new TaskCompletionSource<object>();

            using (cancel.Register(s => ((TaskCompletionSource<object>)s).TrySetCanceled(), cancelTcs, useSynchronizationContext: false))
            {
                await Task.WhenAny(flowCompletion, cancelTcs.Task).ConfigureAwait(false);
            }
        }

        public TransportSentry(Func<bool> isHealthyFunc)
        {
            _isHealthyFunc = isHealthyFunc;
        }

        public void Interrupt()
        {
            // Callbacks run only when this call performed the transition, so once per change.
            if (Transition(from => new InterruptedSentryState(from, this, _isHealthyFunc)))
            {
                OnInterrupted?.Invoke();
            }
        }

        public void Break()
        {
            if (Transition(from => new BrokenSentryState(from, this, _isHealthyFunc)))
            {
                OnBroken?.Invoke();
            }
        }

        public void Reset()
        {
            if (Transition(from => new FlowingSentryState(from)))
            {
                OnFlowing?.Invoke();
            }
        }

        /// <summary>
        /// Transitions the current <see cref="_state"/> to a new state, using a function to create the new state.
        /// </summary>
        /// <param name="creator">A state creator function, which supplies the functionality for creating the new state.</param>
        /// <returns>True if the state was transitioned, false if no transition needed to no. </returns>
        internal bool Transition(Func<ISentryState, ISentryState> creator)
        {
            ISentryState originalState, newState;
            do
            {
                originalState = Volatile.Read(ref _state);
                // creator may run more than once when the compare-exchange loses a race, so state
                // constructors must have no side effects; only the winning instance is entered.
                newState = creator(originalState);
                if (!newState.ShouldTransition)
                {
                    // Each new state decides from the current one whether it applies; for example,
                    // Interrupt on a Broken sentry returns false and raises no callback.
                    return false;
                }
            }
            while (Interlocked.CompareExchange(ref _state, newState, originalState) != originalState);

            // This will run Enter only once, as long as it isn't already the current state, which is enforced above.
            originalState.Exit();
            newState.Enter();
            return true;
        }

        public void Dispose()
        {
            _shutdownCts.Cancel();
            _shutdownCts.Dispose();
        }
    }
}

namespace Obrotro.CloudServices.SignalBus.Client.Transport.Sentry
{
    using System.Threading.Tasks;

    /// <summary>
    /// Data flow 
    /// </summary>
    internal interface ISentryState
    {
        /// <summary>
        /// Gets the state of the Sentry.
        /// </summary>
        SentryState State { get; }

        /// <summary>
        /// Enters this state.
        /// </summary>
        void Enter();

        /// <summary>
        /// Exits this state.
        /// </summary>
        void Exit();

        /// <summary>
        /// Should the sentry transition from this state to the next one. 
        /// </summary>
        bool ShouldTransition { get; }

        /// <summary>
        /// Gets the flow completion source associated with this state.
        /// </summary>
        TaskCompletionSource<object> FlowCompletion { get; }
    }
}

namespace Obrotro.CloudServices.SignalBus.Client.Transport.Sentry
{
    /// <summary>
    /// Three states of flow monitoring; Interrupted can recover to Flowing or end in Broken.
    /// </summary>
    public enum SentryState
    {
        /// <summary>
        /// The flow is On
        /// </summary>
        Flowing,

        /// <summary>
        /// The flow is Cut State, waiting for recover or final fail.
        /// </summary>
        Interrupted,

        /// <summary>
        /// The sentry is broken
        /// </summary>
        Broken
    }
}

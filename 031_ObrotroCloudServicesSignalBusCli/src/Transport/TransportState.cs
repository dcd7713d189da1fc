namespace Obrotro.CloudServices.SignalBus.Client.Transport
{
    /// <summary>
    /// Represents the transport connection state
    /// </summary>
    public enum TransportState 
    {
        /// <summary>
        /// No state
        /// </summary>
        Created,

        /// <summary>
        /// Connecting
        /// </summary>
        Connecting,

        /// <summary>
        /// Connected
        /// </summary>
        Connected,

        /// <summary>
        /// Closing
        /// </summary>
        Closing,

        /// <summary>
        /// Closed
        /// </summary>
        Closed
    }
}

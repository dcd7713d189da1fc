namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Represents the state of the Client object.
    /// </summary>
    public enum ClientState
    {
        /// <summary>
        /// The initial state before OpenAsync has been called.
        /// </summary>
        Created = 0,

        /// <summary>
        /// The asynchronous data is currently opening.
        /// </summary>
        Opening = 1,

        /// <summary>
        /// The asynchronous data is open for sending and receiving messages.
        /// </summary>
        Opened = 2,

        /// <summary>
        /// The asynchronous data is in the process of gracefully closing.
        /// </summary>
        Closing = 3,

        /// <summary>
        /// The asynchronous data is closed.
        /// </summary>
        Closed = 4
    }
}

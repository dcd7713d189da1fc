using System;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Listener Settings used by the logging client.
    /// </summary>
    public interface IListenerSettings
    {
        /// <summary>
        /// The event buffer size.
        /// </summary>
        int EventBufferSize { get; }

        /// <summary>
        /// The max concurrency.
        /// </summary>
        uint MaxConcurrency { get; }

        /// <summary>
        /// The batch size.
        /// </summary>
        int BatchSize { get; }

        /// <summary>
        /// The delay that the listener uses when there are no events.
        /// </summary>
        TimeSpan NoEventsDelay { get; }
    }
}

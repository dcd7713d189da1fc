using System;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Listener Settings used by the logging client.
    /// </summary>
    public sealed class ListenerSettings : IListenerSettings
    {
        /// <summary>
        /// The event buffer size required by the TraceEventSession. Set to 1000.
        /// </summary>
        public int EventBufferSize { get; set; }

        /// <summary>
        /// The max concurrency required by the ETLParse Task Library - ActionBlock.
        /// </summary>
        public uint MaxConcurrency { get; set; }

        /// <summary>
        /// The batch size required by the ETLParse Task Library - BatchBlock.
        /// </summary>
        public int BatchSize { get; set; }

        /// <summary>
        /// The delay that the listener uses to look for unprocessed ETL files.
        /// </summary>
        public TimeSpan NoEventsDelay { get; set; }

        /// <summary>
        /// The default Listener Settings.
        /// </summary>
        public static readonly ListenerSettings Default = new ListenerSettings()
        {
            EventBufferSize = 1000,
            MaxConcurrency  = 2,
            BatchSize       = 100,
            NoEventsDelay   = TimeSpan.FromMilliseconds(1000),
        };
    }
}

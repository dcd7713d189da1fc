using System;

namespace Obrotro.CloudServices.SignalBus.Client.Streams
{
    /// <summary>
    /// A stream process was aborted on the remote side.
    /// </summary>
    [Serializable]
    public class StreamAbortedException : SignalBusException
    {
        public StreamAbortedException()
        {
        }

        public StreamAbortedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying cause as InnerException so callers catching an abort can still
        /// inspect it.
        /// </summary>
        public StreamAbortedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

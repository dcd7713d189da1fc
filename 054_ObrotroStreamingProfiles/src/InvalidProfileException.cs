using System;
using System.Runtime.Serialization;

namespace Obrotro.Streaming.Profiles
{
    /// <summary>
    /// Indicates that the source stream does not represent a valid profile format.
    /// </summary>
    [Serializable]
    public class InvalidProfileException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidProfileException"/> class.
        /// </summary>
        public InvalidProfileException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidProfileException"/> class.
        /// <param name="message">Exception message</param>
        /// </summary>
        public InvalidProfileException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidProfileException"/> class with
        /// serialized data of another exception.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected InvalidProfileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidProfileException"/> class.
        /// <param name="message">Exception message</param>
        /// <param name="exception">Inner exception</param>
        /// </summary>
        public InvalidProfileException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Represents errors that occur during execution of requests related to <see cref="SharedPropertyManager"/>
    /// </summary>
    [Serializable]
    public class SharedPropertyException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharedPropertyException"/> class.
        /// </summary>
        public SharedPropertyException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedPropertyException"/> class with a message.
        /// </summary>
        /// <param name="message">message</param>
        public SharedPropertyException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedPropertyException"/> class with a specified message and inner exception.
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">innder exception</param>
        public SharedPropertyException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedPropertyException"/> class with serialized data.
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">serialization context</param>
        protected SharedPropertyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

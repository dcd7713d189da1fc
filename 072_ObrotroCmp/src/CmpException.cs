namespace Obrotro.Cmp
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Security;

    /// <summary>
    /// The exception that is thrown when a CMP API call fails.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1032", Justification="This is the recommended exception pattern.")]
    [Serializable]
    public class CmpException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CmpException"/>
        /// class.
        /// </summary>
        public CmpException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpException"/>
        /// class with a specified error message.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the exception.
        /// </param>
        public CmpException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpException"/>
        /// class with a specified error message and identifier of the
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the reason for the
        /// exception.
        /// </param>
        /// <param name="inner">
        /// The exception that caused the current exception.
        /// </param>
        public CmpException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpException"/>
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized
        /// object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual
        /// information about the source or destination.
        /// </param>
        protected CmpException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

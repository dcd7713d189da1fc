namespace Obrotro.Cmp
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Security;
    using Obrotro.Cmp.Interop;

    /// <summary>
    /// Exception indicating a CMP API call was unsuccessful.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1032:ImplementStandardExceptionConstructors", Justification = "This is the recommended exception pattern.")]
    [Serializable]
    public class CmpCallFailedException : CmpException
    {
        /// <summary>
        /// The CMP status that triggered the error.
        /// </summary>
        private readonly CmpStatus status;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpCallFailedException"/>
        /// class.
        /// </summary>
        public CmpCallFailedException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpCallFailedException"/>
        /// class.
        /// </summary>
        /// <param name="cmpStatus">
        /// The CMP status indicating the actual error that occurred.
        /// </param>
        internal CmpCallFailedException(int cmpStatus)
            : base(FormatMessage(cmpStatus))
        {
            // The raw code is kept so callers can inspect the component and error after the
            // message has been formatted.
            this.status = new CmpStatus(cmpStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpCallFailedException"/>
        /// class.
        /// </summary>
        /// <param name="cmpStatus">
        /// The CMP status indicating the error that occurred.
        /// </param>
        /// <param name="message">
        /// The message associated with the error.
        /// </param>
        internal CmpCallFailedException(int cmpStatus, string message)
            : base(message)
        {
            this.status = new CmpStatus(cmpStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpCallFailedException"/>
        /// class.
        /// </summary>
        /// <param name="cmpStatus">
        /// The CMP status indicating the error that occurred.
        /// </param>
        /// <param name="message">
        /// The message associated with the error.
        /// </param>
        /// <param name="inner">
        /// The exception that caused the current exception.
        /// </param>
        internal CmpCallFailedException(int cmpStatus, string message, Exception inner)
            : base(message, inner)
        {
            this.status = new CmpStatus(cmpStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmpCallFailedException"/>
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
        protected CmpCallFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // This reads the value written under the same name in GetObjectData; renaming either
            // name breaks deserialization.
            this.status = new CmpStatus(info.GetInt32("CmpStatus"));
        }

        /// <summary>
        /// Gets the CMP status value.
        /// </summary>
        /// <value>
        /// The CMP status that triggered the error.
        /// </value>
        public CmpStatus CmpStatus
        {
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// Stores the CMP status and the exception data in the
        /// <see cref="SerializationInfo"/>.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> receiving the serialized data.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual
        /// information about the source or destination.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The status is stored before the base data, under the name the serialization
            // constructor expects.
            info.AddValue("CmpStatus", this.status.ErrorId);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Format the message associated with this exception.
        /// </summary>
        /// <param name="status">
        /// The status code that triggered the exception.
        /// </param>
        private static string FormatMessage(int status)
        {
            var cmpStatus = new CmpStatus(status);
            // Codes outside CmpError are shown as NotFound, so the message never fails because of
            // an unknown code.
            return Properties.Resources.CmpCallFailedExceptionPrefix(cmpStatus.Error.ToString());
        }
    }
}

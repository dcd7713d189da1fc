/*
 * Exception that can carry an integer error code alongside its message. Only the message-and-code
 * constructor sets the code; every other constructor leaves ErrorCode at zero. For serialization,
 * GetObjectData calls Serialization.GetObjectData after the base, and the protected constructor
 * calls Serialization.SetObjectData after the base constructor, so both directions pass through
 * the same helper.
 */
using System;
namespace Obrotro.XenApp.Core
{
    [Serializable]
    public class ObrotroException : Exception, System.Runtime.Serialization.ISerializable
    {
        private int m_errorCode;

        public ObrotroException()
            : base()
        { }

        public ObrotroException(string message)
            : base(message)
        { }

        public ObrotroException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public ObrotroException(string message, int errorCode)
            : base(message)
        {
            m_errorCode = errorCode;
        }

        /// <summary>
        /// Protected Serializable Constructor
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        protected ObrotroException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            Serialization.SetObjectData(this, info, context);
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            Serialization.GetObjectData(this, info, context);
        }

        /// <summary>
        /// Derived types may override it; here it returns the code from the message-and-code
        /// constructor, or zero.
        /// </summary>
        public virtual int ErrorCode
        {
            get
            {
                return m_errorCode;
            }
        }
    }
}

using System;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Obrotro.IdentityManagement.Interfaces
{
	/// <summary>
	/// Service Exception class for Actor Service Exceptions (known as service fabric type exceptions).
	/// </summary>
	[Serializable]
	public class ActorServiceException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActorServiceException"/> class.
		/// </summary>
		public ActorServiceException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ActorServiceException"/> class.
		/// </summary>
		/// <param name="statusCode">status code</param>
		/// <param name="message">message</param>
		public ActorServiceException(HttpStatusCode statusCode, string reasonPhrase, string message) : base(message)
		{
            // Both values are kept so they survive serialization and can be passed back to the
            // caller.
            this.StatusCode = statusCode;
            this.ReasonPhrase = reasonPhrase;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ActorServiceException"/> class.
        /// </summary>
        /// <param name="statusCode">status code</param>
        /// <param name="message">message</param>
        /// <param name="inner">Inner Exception</param>
        public ActorServiceException(HttpStatusCode statusCode, string reasonPhrase, string message, Exception inner)
            : base(message, inner)
        {
            this.StatusCode = statusCode;
            this.ReasonPhrase = reasonPhrase;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActorServiceException"/> class.
        /// </summary>
        /// <param name="info">serialization info for the class</param>
        /// <param name="context">contextual info of the class</param>
        protected ActorServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// These keys must match the names written in GetObjectData, or deserialization throws
			// on the missing entry.
			this.ReasonPhrase = info.GetString("ReasonPhrase");
			// The status is stored as an enum value and read back as an int, then cast to
			// HttpStatusCode.
			this.StatusCode = (HttpStatusCode) info.GetInt32("StatusCode");
		}

		/// <summary>
		/// Method to copy the contents into a <see cref="SerializationInfo"/> object 
		/// </summary>
		/// <param name="info"><see cref="SerializationInfo"/></param>
		/// <param name="context"><see cref="StreamingContext"/></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The info is checked before use so that a null argument gives an
			// ArgumentNullException and not a NullReferenceException.
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}
			// Adding a new property here also requires reading it back in the serialization
			// constructor under the same key.
			info.AddValue("StatusCode", this.StatusCode);
			info.AddValue("ReasonPhrase", this.ReasonPhrase);

			// Important: make sure the specified info receives the base class contents
			base.GetObjectData(info, context);
		}

        /// <summary>
        /// Status Code for the exception to be passed on to the caller 
        /// </summary>
        public HttpStatusCode StatusCode { set; get; }

        /// <summary>
        /// Reason phrase for the exception to be passed on to the caller
        /// </summary>
        public string ReasonPhrase { set; get; }
	}
}

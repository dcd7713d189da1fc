using System;
using System.Runtime.Serialization;

namespace Obrotro.Cmp
{
	/// <summary>
	/// Location exception class.
	/// </summary>
	[Serializable]
	public class LocationException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the LocationException class.
		/// </summary>
		public LocationException()
		{
		}

        /// <summary>
        /// Initializes a new instance of the LocationException class.
        /// </summary>
        /// <param name="message">[in] Initial exception message</param>
		public LocationException(string message)
			:base(message)
		{
		}

        /// <summary>
        /// Initializes a new instance of the LocationException class.
        /// </summary>
        /// <param name="message">[in] Initial exception message</param>
        /// <param name="inner">[in] Inner exception</param>
		public LocationException(string message, Exception inner)
			:base(message, inner)
		{
		}

        /// <summary>
        /// Initializes a new instance of the LocationException class.
        /// </summary>
        /// <param name="info">[in] Serialization information</param>
        /// <param name="context">[in] Streaming context for deserialization</param>
        protected LocationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}

using System;
using System.Net;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// Thrown when an error condition occurs when using an instance of <see cref="ICoreClient" />.
    /// </summary>
    [Serializable]
    public class CoreException : Exception
    {
        /// <summary>
        /// Initializes the <see cref="CoreException" /> class.
        /// </summary>
        /// <param name="reason">The error code.</param>
        /// <param name="message">A message describing the error.</param>
        /// <param name="detail">A more specific description of what went wrong.</param>
        /// <param name="statusCode">The status code, if applicable.</param>
        /// <param name="innerException">The inner exception, if applicable.</param>
        public CoreException(string reason, string message, string detail, HttpStatusCode? statusCode, Exception innerException = null)
            : base(message, innerException)
        {
            Reason = reason;
            Detail = detail;
            StatusCode = statusCode;
        }

        // ReSharper disable once UnusedMember.Local
        /// <summary>
        /// Initializes the <see cref="CoreException" /> class from another instance using deserialization.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The serialization context.</param>
        protected CoreException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys read here have to match the names written in GetObjectData, or
            // deserialization fails to find the values.
            Reason = info.GetString(nameof(Reason));
            Detail = info.GetString(nameof(Detail));
            // StatusCode is nullable, so a stored null is read back as null and any other value as an int.
            var statusCode = info.GetValue(nameof(StatusCode), typeof(object));
            StatusCode = statusCode == null ? (HttpStatusCode?)null : (HttpStatusCode)Convert.ToInt32(statusCode);
        }

        /// <inheritdoc />
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The literal keys here match nameof(Reason) and nameof(Detail) in the deserializing
            // constructor, so renaming a property means changing both places.
            info.AddValue("Reason", Reason);
            info.AddValue("Detail", Detail);
            // The status code is stored as an int so that the deserializing constructor can read
            // it back as an int.
            info.AddValue("StatusCode", StatusCode, typeof(int));
        }

        /// <summary>
        /// Gets a value that indicates why the error occurred.
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Gets a more specific description of what went wrong.
        /// </summary>
        public string Detail { get; }

        /// <summary>
        /// Gets an optional status code related to the error condition.
        /// </summary>
        public HttpStatusCode? StatusCode { get; }
    }
}

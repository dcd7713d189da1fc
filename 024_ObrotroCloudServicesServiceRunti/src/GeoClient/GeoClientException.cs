namespace Obrotro.CloudServices.ServiceRuntime.GeoClient
{
    using System;
    using System.Net;
    using System.Runtime.Serialization;

    /// <summary>
    /// Geo Client Exception to wrap around exceptions from Geo Client
    /// </summary>
    [Serializable]
    public sealed class GeoClientException : Exception
    {
        /// <summary>
        /// Exception constructor
        /// </summary>
        /// <param name="reason">Reason that the exception got thrown</param>
        /// <param name="message">Message to be included with the exception</param>
        /// <param name="statusCode">The status code included with the exception</param>
        /// <param name="innerException">Inner exception that might contain details</param>
        public GeoClientException(string reason, string message, HttpStatusCode? statusCode, Exception innerException)
            : base(message, innerException)
        {
            // Reason and StatusCode are not restored by any serialization constructor here, so
            // only GetObjectData writes them.
            this.Reason = reason;
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Called on retrieving data for serialization
        /// </summary>
        /// <param name="info">Serialization data</param>
        /// <param name="context">Serialization context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Reason", this.Reason);
            // StatusCode is written as int; a null status is still added under this name.
            info.AddValue("StatusCode", this.StatusCode, typeof(int));
        }

        /// <summary>
        /// Gets the reason that the exception got thrown
        /// </summary>
        public string Reason { get; }

        /// <summary>
        /// Gets the status code that may have resulted with the exception
        /// </summary>
        public HttpStatusCode? StatusCode { get; }
    }
}

using System;
using System.Net;

namespace Obrotro.IdentityManagement.Models
{
    /// <summary>
    /// A common response model for responses that do not have any body.
    /// </summary>
    [Serializable]
    public sealed class ResponseModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseModel"/> class.
        /// </summary>
        /// <param name="statusCode">HTTP status code.</param>
        public ResponseModel(HttpStatusCode statusCode)
        {
            // Only the status is carried; this type deliberately has no body for callers to read.
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Gets the HTTP status code.
        /// </summary>
        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>
    /// A common response model for generic responses.
    /// </summary>
    [Serializable]
    public sealed class ResponseModel<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseModel"/> class.
        /// </summary>
        /// <param name="body">Response body.</param>
        /// <param name="statusCode">HTTP status code.</param>
        public ResponseModel(T body, HttpStatusCode statusCode)
        {
            // The body is stored as given and may be null or a default value; nothing here checks
            // it.
            this.Body = body;
            // The status code is kept separately so callers can inspect it without touching the
            // body.
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Gets the Response Body.
        /// </summary>
        public T Body { get; }

        /// <summary>
        /// Gets the HTTP status code.
        /// </summary>
        public HttpStatusCode StatusCode { get; }
    }
}

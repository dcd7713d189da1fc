using System;
using System.Net;
using System.Net.Http;

namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    ///     Represents an Exception thrown by the Registry Api Client
    /// </summary>
    public class RegistryException : HttpRequestException
    {
        /// <summary>
        ///     Returns a string with a short explanation of the issue
        /// </summary>
        public string Detail { get; }

        /// <summary>
        ///     Returns the <see cref="HttpStatusCode" /> returned by the request if it is known
        /// </summary>
        public HttpStatusCode? StatusCode { get; }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="message">The Exception message</param>
        /// <param name="detail">The inner detail of the service error</param>
        /// <param name="statusCode">The <see cref="HttpStatusCode" /> of the error</param>
        public RegistryException(string message, string detail, HttpStatusCode? statusCode) : base(message, null)
        {
            // Detail and StatusCode are set only here and are read-only, so they stay fixed after
            // construction.
            Detail = detail;
            // Null when no HTTP status is known; the base HttpRequestException gets no inner
            // exception.
            StatusCode = statusCode;
        }
    }
}

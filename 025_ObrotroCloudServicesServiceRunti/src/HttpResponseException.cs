/*
 * Exception that carries the failed HTTP response, with a message built from that response's
 * status code and reason phrase.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    public class HttpResponseException : Exception
    {
        public readonly HttpResponseMessage Response;

        /// <summary>
        /// Wraps a bare status code in a new response, so Response is still set on this path.
        /// </summary>
        public HttpResponseException(HttpStatusCode code) : this(new HttpResponseMessage(code))
        {
        }

        public HttpResponseException(HttpResponseMessage response) : this(response, null)
        {
        }

        public HttpResponseException(HttpResponseMessage response, Exception inner) : base($"{response.StatusCode} {response.ReasonPhrase}", inner)
        {
            Response = response;
        }
    }
}

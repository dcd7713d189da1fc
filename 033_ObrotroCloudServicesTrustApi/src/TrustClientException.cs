/*
 * Exception the Trust client methods document for a non-success HTTP status, adding a Detail
 * string and the status code to HttpRequestException.
 */
using System.Net;
using System.Net.Http;

namespace Obrotro.CloudServices.Trust.Api
{
    public class TrustClientException : HttpRequestException
    {
        public string Detail { get; }

        public HttpStatusCode? StatusCode { get; }

        public TrustClientException(string message, string detail, HttpStatusCode? statusCode) : base(message)
        {
            Detail = detail;
            StatusCode = statusCode;
        }
    }
}

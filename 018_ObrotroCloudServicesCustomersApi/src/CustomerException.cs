/*
 * Carries a failed customer call's raw reason phrase, body detail and HTTP status beside the
 * message; all are set once at construction, and StatusCode may be null.
 */
using System;
using System.Net;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    public class CustomerException : Exception
    {
        public CustomerException(string reason, string message, string detail, HttpStatusCode? statusCode, Exception innerException) : base(message, innerException)
        {
            Reason = reason;
            Detail = detail;
            StatusCode = statusCode;
        }
        public string Reason { get; private set; }
        public string Detail { get; private set; }
        public HttpStatusCode? StatusCode { get; private set; }
    }
}

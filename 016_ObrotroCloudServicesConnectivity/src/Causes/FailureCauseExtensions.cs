/*
 * Picks the exception to report for a failed HTTP request: the inner WebException when there is
 * one, otherwise the HttpRequestException itself; null input throws ArgumentNullException.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Obrotro.CloudServices.ConnectivityCheck.Causes
{
    internal static class FailureCauseExtensions
    {
        public static Exception UnwrapWebException(this HttpRequestException exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            if (exception.InnerException == null)
            {
                return exception;
            }

            if (exception.InnerException is WebException webException)
            {
                return webException;
            }

            // Inner exceptions of any other type are not surfaced.
            return exception;
        }
    }
}

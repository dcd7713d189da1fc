using System.Net.Http;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ServiceRuntime.GeoClient
{
    using System;
    using System.Net;

    /// <summary>
    /// Helper class for Geo Client
    /// </summary>
    public static class GeoClientHelper
    {
        /// <summary>
        /// If not ignore not found, HttpResponseMessage will be returned directly
        /// </summary>
        /// <param name="sendFunc">How the httpresponsemessage is sent</param>
        /// <param name="ignoreNotFound">Whether to ignore NotFound exception</param>
        public static async Task<HttpResponseMessage> SendAsync(Func<Task<HttpResponseMessage>> sendFunc, bool ignoreNotFound = false)
        {
            // Any failure other than a GeoClientException, including one thrown by sendFunc
            // itself, is rethrown as a ServiceUnavailable GeoClientException.
            try
            {
                var response = await sendFunc().ConfigureAwait(false);
                // With ignoreNotFound set, a 404 yields null rather than a response, so callers
                // must check for null.
                if (ignoreNotFound && response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }

                if (!response.IsSuccessStatusCode)
                {
                    // Check whether response content has response message.
                    var responeMessage = response.Content == null ? "NoContent" : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The status code is kept so callers can branch on it; a missing body is
                    // reported as "NoContent".
                    throw new GeoClientException(response.ReasonPhrase, responeMessage, response.StatusCode, null);
                }

                return response;
            }
            catch (GeoClientException)
            {
                // A GeoClientException built above is rethrown as is so the general catch below
                // does not wrap it a second time.
                throw;
            }
            catch (Exception ex)
            {
                // For HttpRequestException the inner exception usually carries the network cause,
                // so its message is used when present.
                var message = ex is HttpRequestException && ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                throw new GeoClientException("ServiceUnavailable", message, HttpStatusCode.ServiceUnavailable, ex);
            }
        }
    }
}

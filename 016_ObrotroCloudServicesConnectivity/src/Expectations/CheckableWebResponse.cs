/*
 * Snapshot of an HTTP response that expectations can inspect repeatedly without touching the
 * stream again.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ConnectivityCheck.Expectations
{
    public class CheckableWebResponse
    {
        /// <summary>
        /// The body is read fully as a string once, here. The private constructor forces callers
        /// through this method.
        /// </summary>
        public static async Task<CheckableWebResponse> CreateAsync(HttpResponseMessage message)
        {
            var bodyContent = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
            // These are the response headers only. Content headers such as Content-Type live on
            // message.Content and are not captured.
            var headers = message.Headers;

            return new CheckableWebResponse(message.StatusCode, headers, bodyContent);
        }

        private CheckableWebResponse(HttpStatusCode statusCode, HttpResponseHeaders headers, string bodyContent)
        {
            StatusCode = statusCode;
            Headers = headers;
            Body = bodyContent;
        }

        public HttpStatusCode StatusCode { get; }

        public HttpHeaders Headers { get; }

        public string Body { get; }

    }
}

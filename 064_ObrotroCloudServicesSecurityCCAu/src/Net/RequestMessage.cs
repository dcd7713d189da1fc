using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// Represents a portable HTTP request message.
    /// </summary>
    public sealed class RequestMessage : IDisposable
    {
        /// <summary>
        /// Request method
        /// </summary>
        public RequestMethod Method { get; set; }
        
        /// <summary>
        /// Absolute request URI
        /// </summary>
        public string Uri { get; set; }
        
        /// <summary>
        /// Collection of request headers
        /// </summary>
        public IList<KeyValuePair<string, string>> Headers { get; set; }
        
        /// <summary>
        /// Request content as seekable stream
        /// </summary>
        public Stream Content { get; set; }
        
        /// <summary>
        /// Additional request options that can be provided to the handler.
        /// See <see cref="RequestOptions"/>.
        /// </summary>
        public RequestOptions? Options { get; set; }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing the message also disposes a caller-supplied Content stream.
            Content?.Dispose();
        }
        
        /// <summary>
        /// Helper static method for converting a <see cref="HttpRequestMessage"/> into
        /// <see cref="RequestMessage"/>.
        /// </summary>
        /// <param name="message">Request message to convert.</param>
        /// <returns>Instance of <see cref="RequestMessage"/> from the provided HTTP request.</returns>
        public static async Task<RequestMessage> FromHttpRequest(HttpRequestMessage message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            
            // The whole body is buffered so the result holds a seekable stream. An empty body
            // becomes null Content.
            var requestContent = message.Content != null
                ? await message.Content.ReadAsByteArrayAsync().ConfigureAwait(false)
                : null;

            // copy all the headers, there could duplicates
            var headers = message.Headers.Where(h => h.Value.Any())
                .Select(h => new KeyValuePair<string, string>(h.Key, h.Value.First()))
                .ToList();
            
            // copy the content headers
            if (message.Content?.Headers != null)
            {
                // Only the first value of each multi-valued header is kept. Content headers are
                // appended after the request headers.
                var contentHeaders = message.Content.Headers.Where(h => h.Value.Any())
                    .Select(h => new KeyValuePair<string, string>(h.Key, h.Value.First()));
                
                headers.AddRange(contentHeaders);
            }

            return new RequestMessage
            {
                Method = message.Method.ToRequestMethod(),
                Uri = message.RequestUri.AbsoluteUri,
                Headers = headers,
                Content = requestContent != null && requestContent.Length > 0
                    ? new MemoryStream(requestContent)
                    : null
            };
        }
    }
}

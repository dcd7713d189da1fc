using System;
using System.IO;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// Represents an HTTP response message.
    /// </summary>
    public sealed class ResponseMessage : IDisposable
    {
        /// <summary>
        /// HTTP response status code.
        /// </summary>
        public int StatusCode { get; set; }
        
        /// <summary>
        /// Seekable stream of the response content.
        /// </summary>
        public Stream Content { get; set; }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing the response disposes its content stream, so callers must finish reading
            // first.
            Content?.Dispose();
        }
    }
}

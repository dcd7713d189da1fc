using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of the HTTP response.
    /// </summary>
    public class HttpResponseEntry
    {
        /// <summary>
        /// Gets or sets the time for the first byte to arrive in milliseconds.
        /// </summary>
        public long FirstByteTime { get; set; }

        /// <summary>
        /// Gets or sets the time taken to complete HTTP response transfer in milliseconds.
        /// The response headers are ignored.
        /// </summary>
        public long HttpResponseTime { get; set; }

        /// <summary>
        /// Gets or sets the HTTP response status code.
        /// </summary>
        public int ResponseCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the HTTP response transfer was successful.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the headers received from the response.
        /// </summary>
        public Dictionary<string, string> ResponseHeaders { get; set; }
    }
}

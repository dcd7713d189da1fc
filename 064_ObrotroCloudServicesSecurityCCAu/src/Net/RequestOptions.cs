using System;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// Additional request options than could be provided to the <see cref="IRequestHandler"/>.
    /// </summary>
    public struct RequestOptions
    {
        /// <summary>
        /// Timeout duration for the request.
        /// </summary>
        public TimeSpan? Timeout { get;set; }

        /// <summary>
        /// Timeout duration for refreshing DNS.
        /// </summary>
        public TimeSpan? DnsRefreshTimeout { get; set; }

        /// <summary>
        /// Timeout duration for the lease of a connection.
        /// </summary>
        public TimeSpan? ConnectionLeaseTimeout { get; set; }
    }
}

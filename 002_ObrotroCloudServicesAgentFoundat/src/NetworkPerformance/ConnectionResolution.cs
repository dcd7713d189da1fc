namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of network connection resolution.
    /// </summary>
    public class ConnectionResolution
    {
        /// <summary>
        /// Gets or sets the direct connection resolution.
        /// </summary>
        public Direct Direct { get; set; }

        /// <summary>
        /// Gets or sets the proxy connection resolution.
        /// </summary>
        public ProxyEntry Proxy { get; set; }

        /// <summary>
        /// Gets or sets the tls connection resolution.
        /// </summary>
        public TlsEntry Tls { get; set; }

        /// <summary>
        /// Gets or sets the http response information.
        /// </summary>
        public HttpResponseEntry HttpResponse { get; set; }

        /// <summary>
        /// Gets or sets the connection type - Direct/Proxy.
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Gets or sets the error resolving the connection.
        /// </summary>
        public string Error { get; set; }
    }
}

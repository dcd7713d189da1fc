namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of connecting to an proxy connection.
    /// </summary>
    public class ProxyEntry
    {
        /// <summary>
        /// Gets or sets the DNS of the proxy.
        /// </summary>
        public DnsEntry Dns { get; set; }

        /// <summary>
        /// Gets or sets the TCP of the proxy.
        /// </summary>
        public TcpEntry Tcp { get; set; }

        /// <summary>
        /// Gets or sets the HTTP connect information of the proxy.
        /// The goal is to establish a HTTP connection.
        /// </summary>
        public HttpConnect HttpConnect { get; set; }
    }
}

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of direct network connection.
    /// </summary>
    public class Direct
    {
        /// <summary>
        /// Gets or sets the endpoint FQDN DNS information.
        /// </summary>
        public DnsEntry Dns { get; set; }

        /// <summary>
        /// Gets or sets the endpoint FQDN TCP information.
        /// </summary>
        public TcpEntry Tcp { get; set; }
    }
}

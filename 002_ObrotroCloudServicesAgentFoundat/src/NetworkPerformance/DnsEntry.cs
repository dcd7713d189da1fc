namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of DNS resolution by FQDN of cloud services endpoint.
    /// </summary>
    public class DnsEntry
    {
        /// <summary>
        /// Gets or sets the FQDN of the cloud services endpoint.
        /// </summary>
        public string Fqdn { get; set; }

        /// <summary>
        /// Gets or sets the resolved IP of the endpoint.
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// Gets or sets the time taken to complete DNS resolution of the endpoint in milliseconds.
        /// </summary>
        public long Time { get; set; }
    }
}

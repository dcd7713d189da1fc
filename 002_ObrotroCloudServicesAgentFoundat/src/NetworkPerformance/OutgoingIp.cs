using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of outgoing IP model.
    /// </summary>
    public class OutgoingIp
    {
        /// <summary>
        /// Gets or sets the public outgoing IPv4 address.
        /// </summary>
        [JsonProperty("publicIPv4")]
        public string PublicIpV4 { get; set; }

        /// <summary>
        /// Gets or sets the public outgoing IPv6 address.
        /// </summary>
        [JsonProperty("publicIPv6")]
        public string PublicIpV6 { get; set; }
    }
}

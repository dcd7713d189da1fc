namespace Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance
{
    /// <summary>
    /// Defines the structure of HTTP response information.
    /// </summary>
    public class HttpConnect
    {
        /// <summary>
        /// Gets or sets the public source IP address.
        /// </summary>
        public string PublicSourceIp { get; set; }

        /// <summary>
        /// Gets or sets the response string received from the proxy.
        /// </summary>
        public string ResponseFromProxy { get; set; }

        /// <summary>
        /// Gets or sets time taken to complete the HTTP connect to the proxy endpoint.
        /// </summary>
        public long HttpConnectTime { get; set; }
    }
}

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold Proxy resource model
    /// </summary>
    public sealed class ProxyModel
    {
        /// <summary>
        /// Whether any proxy is configured for machine or not
        /// </summary>
        public bool IsProxyConfigured { get; set; }

        /// <summary>
        /// List of proxy servers defined by protocol to connect to during http or https calls
        /// </summary>
        public string ProxyServers { get; set; }

        /// <summary>
        /// List of url for which specifically proxy bypass is configured during http or https calls
        /// </summary>
        public string BypassList { get; set; }

        /// <summary>
        /// Proxy resource object response of the proxy resource with mocked data to be used only for documentation purpose
        /// </summary>
        internal static ProxyModel Sample =>
            new ProxyModel
            {
                IsProxyConfigured = false,
                ProxyServers = null,
                BypassList = null
            };
    }
}

/*
 * Reports proxy settings: whether a proxy is configured, a proxy server string and a bypass list.
 * The sample leaves ProxyServers and BypassList null.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class ProxyModel
    {
        public bool IsProxyConfigured { get; set; }

        public string ProxyServers { get; set; }

        public string[] BypassList { get; set; }

        internal static ProxyModel Sample => new ProxyModel
        {
            IsProxyConfigured = false,
            ProxyServers = null,
            BypassList = null,
        };
    }
}

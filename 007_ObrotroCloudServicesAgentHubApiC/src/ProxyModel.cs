/*
 * Holds whether a proxy is set, the proxy servers as one string, and an array of bypass entries.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class ProxyModel
    {
        public bool IsProxyConfigured { get; set; }
        public string ProxyServers { get; set; }
        public string[] BypassList { get; set; }
    }
}

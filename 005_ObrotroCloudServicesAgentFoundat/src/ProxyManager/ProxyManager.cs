/*
 * Exposes proxy reading, setting and clearing through IProxyManager by delegating to
 * ServiceWebProxy. Each method creates a fresh ServiceWebProxy, so no state is kept between calls.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Proxy;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager
{
    public sealed class ProxyManager : IProxyManager
    {
        public ProxyModel RetrieveProxy()
        {
            // These defaults are what callers get when no proxy server is found.
            ProxyModel proxy = new ProxyModel { IsProxyConfigured = false, ProxyServers = string.Empty, BypassList = string.Empty };
            ServiceWebProxy webProxy = new ServiceWebProxy();
            string proxyServer = webProxy.GetProxy();
            // A null bypass list is treated as empty so the join below cannot fail.
            string[] bypassList = webProxy.GetProxyBypassList() ?? new string[0];

            // A blank or whitespace-only server means no proxy, and the bypass list is then
            // dropped; otherwise entries such as "a" and "b" are joined as "a;b".
            if (!string.IsNullOrWhiteSpace(proxyServer))
            {
                proxy.IsProxyConfigured = true;
                proxy.ProxyServers = proxyServer;
                proxy.BypassList = string.Join(";", bypassList);
            }

            return proxy;
        }

        /// <summary>
        /// Returns whatever success flag ServiceWebProxy reports.
        /// </summary>
        public bool SetProxy(string proxy, string bypassList)
        {
            ServiceWebProxy webProxy = new ServiceWebProxy();
            return webProxy.SetProxy(proxy, bypassList);
        }

        public bool ClearProxy()
        {
            ServiceWebProxy webProxy = new ServiceWebProxy();
            return webProxy.ClearProxy();
        }
    }
}

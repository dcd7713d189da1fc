/*
 * Reads, sets or clears the proxy; setting takes a proxy and a bypass list, and both changes
 * return a bool.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager
{
    public interface IProxyManager
    {
        ProxyModel RetrieveProxy();

        bool SetProxy(string proxy, string bypassList);

        bool ClearProxy();
    }
}

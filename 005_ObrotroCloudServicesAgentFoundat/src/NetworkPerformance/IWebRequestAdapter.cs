/*
 * Queries the default proxy: the proxied URI for a target, and whether that target bypasses the
 * proxy.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.NetworkPerformance
{
    public interface IWebRequestAdapter
    {
        Uri GetDefaultProxiedUri(Uri uri);
        bool IsDefaultProxyBypassed(Uri uri);
    }
}

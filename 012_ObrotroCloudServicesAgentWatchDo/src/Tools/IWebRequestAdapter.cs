/*
 * Queries the default proxy: its address for a URI, or whether bypassed.
 */
using System;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public interface IWebRequestAdapter
    {
        Uri GetDefaultProxiedUri(Uri uri);
        bool IsDefaultProxyBypassed(Uri uri);
    }

}

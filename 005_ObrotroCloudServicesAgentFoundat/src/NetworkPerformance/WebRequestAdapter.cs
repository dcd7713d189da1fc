/*
 * Reports, for a given Uri, the system default web proxy address and whether that proxy is
 * bypassed.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.NetworkPerformance
{
    public class WebRequestAdapter : IWebRequestAdapter
    {
        public Uri GetDefaultProxiedUri(Uri uri) => System.Net.WebRequest.DefaultWebProxy.GetProxy(uri);

        public bool IsDefaultProxyBypassed(Uri uri) => System.Net.WebRequest.DefaultWebProxy.IsBypassed(uri);
    }
}

/*
 * Exposes the process-wide default web proxy through IWebRequestAdapter: the proxy URI used for a
 * target, and whether that target bypasses it.
 */
using System;
using System.Net;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public class WebRequestAdapter : IWebRequestAdapter
    {
        public Uri GetDefaultProxiedUri(Uri uri)
        {
            return WebRequest.DefaultWebProxy.GetProxy(uri);
        }

        public bool IsDefaultProxyBypassed(Uri uri)
        {
            return WebRequest.DefaultWebProxy.IsBypassed(uri);
        }
    }
}

/*
 * Reports the proxy settings this process uses for outgoing web requests. Retrieve starts from a
 * model that says no proxy is configured. It fills that model only when the default web proxy is a
 * ServiceWebProxy returning a non-blank proxy string. TryRetrieve wraps it, so a failure gives
 * null while a missing proxy gives the unconfigured model.
 */
using System;
using System.Net;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentHub.ApiClient;

namespace Obrotro.CloudServices.AgentWatchDog.Proxy
{
    internal static class ProxyHelper
    {
        public static ProxyModel TryRetrieve(ILogger logger)
        {
            try
            {
                return Retrieve();
            }
            catch (Exception ex)
            {
                logger.Error("Error retrieving proxy information, message=" + ex.GetBaseException().Message);
                return null;
            }
        }
        public static ProxyModel Retrieve()
        {
            var result = new ProxyModel
            {
                IsProxyConfigured = false,
                ProxyServers = null,
                BypassList = null
            };

            var proxy = WebRequest.DefaultWebProxy as ServiceWebProxy;
            if (proxy != null)
            {
                var proxyString = proxy.GetProxy();
                var proxyBypassList = proxy.GetProxyBypassList();

                // A bypass list without a proxy string is not reported.
                if (!string.IsNullOrWhiteSpace(proxyString))
                {
                    result.IsProxyConfigured = true;
                    result.ProxyServers = proxyString;
                    result.BypassList = proxyBypassList;
                }
            }
            return result;
        }
    }
}

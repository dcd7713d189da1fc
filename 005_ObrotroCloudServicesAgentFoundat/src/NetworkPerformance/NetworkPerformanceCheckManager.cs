/*
 * Runs one network check against a service address and returns a NetworkPerformanceResponse that
 * records timing, local and public addresses, TLS and HTTP outcome, and errors. It first decides
 * whether the system default proxy applies to the target, then looks up the machine's public IP.
 * It then runs either the proxied or the direct connection resolution from
 * NetworkPerformanceDebugHelper. Failures from both steps are collected into one error list rather
 * than thrown, and the finished response is logged as JSON before it is returned.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ConnectionType = Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance.ConnectionType;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.NetworkPerformance
{
    public static class NetworkPerformanceCheckManager
    {
        /// <summary>
        /// One adapter shared by every call; IsProxyUsed uses it to query the default proxy for a
        /// target.
        /// </summary>
        private static readonly IWebRequestAdapter WebRequestAdapter = new WebRequestAdapter();
        public static async Task<NetworkPerformanceResponse> CheckNetworkPerformance(Uri serviceUri, ILogContext logContext, bool badRequestOrNotFoundExpected = false)
        {
            logContext.Log.Information(string.Format("Begin to parse the network performance for the address: {0}", serviceUri));
            // The UTC start time also feeds TotalTime, e.g. a start of 10:00:00.000 and an end of
            // 10:00:01.250 give 1250 ms.
            var startTime = DateTime.UtcNow;
            var errors = new List<string>();
            var resp = new NetworkPerformanceResponse
            {
                StartTime = startTime.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                TargetUri = serviceUri
            };

            // The proxy decision is made once, so the public IP lookup and the resolution below
            // follow the same route.
            bool isProxyUsed = IsProxyUsed(serviceUri, out var proxyUri);
            string publicSourceIp = string.Empty;

            // A failed public IP lookup only records its message and leaves publicSourceIp empty,
            // so the check goes on but the result ends up Fail.
            try
            {
                const string locusUriString = "https://locus.analytics.example/api/locateip";
                // The default system proxy is passed only when the target itself goes through a
                // proxy; otherwise null is passed.
                publicSourceIp = await NetworkPerformanceDebugHelper.GetLocalMachinePublicIp(locusUriString, isProxyUsed ? WebRequest.DefaultWebProxy : null).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                errors.Add(e.Message);
            }

            ConnectionResolution resolution;
            if (isProxyUsed)
            {
                resolution = await NetworkPerformanceDebugHelper.ConnectionResolutionWithProxy(serviceUri, proxyUri, badRequestOrNotFoundExpected).ConfigureAwait(false);

                resp.LocalIp = resolution?.Proxy?.Tcp?.SrcIp;
                // When the resolution or its Proxy part is null, empty entries are created so the
                // public source IP can still be recorded.
                resp.Proxy = resolution?.Proxy ?? new ProxyEntry();
                if (resp.Proxy.Tcp == null) resp.Proxy.Tcp = new TcpEntry();
                resp.Proxy.Tcp.PublicSourceIp = publicSourceIp;
                if (resp.Proxy.HttpConnect == null) resp.Proxy.HttpConnect = new HttpConnect();
                resp.Proxy.HttpConnect.PublicSourceIp = publicSourceIp;
            }
            else
            {
                resolution = await NetworkPerformanceDebugHelper.ConnectionResolution(serviceUri, badRequestOrNotFoundExpected).ConfigureAwait(false);

                resp.LocalIp = resolution?.Direct?.Tcp?.SrcIp;
                // As with the proxy branch, missing Direct or Tcp entries are created so the
                // public source IP always has a place.
                resp.Direct = resolution?.Direct ?? new Direct();
                if (resp.Direct.Tcp == null) resp.Direct.Tcp = new TcpEntry();
                resp.Direct.Tcp.PublicSourceIp = publicSourceIp;
            }

            resp.Tls = resolution?.Tls;
            resp.HttpResponse = resolution?.HttpResponse;
            // Unknown is used when no resolution came back.
            resp.ConnectionType = resolution?.ConnectionType ?? ConnectionType.Unknown;

            // A null resolution adds no error here, but the result is still Fail because
            // HttpResponse is then null.
            if (!string.IsNullOrEmpty(resolution?.Error))
            {
                errors.Add(resolution.Error);
            }

            var endTime = DateTime.UtcNow;
            resp.EndTime = endTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            resp.TotalTime = (endTime - startTime).TotalMilliseconds;
            // Success needs all three: no collected errors, a non-null HTTP response and
            // IsSuccessful on it.
            resp.Result = errors.Count == 0 && resp.HttpResponse != null && resp.HttpResponse.IsSuccessful ? "Success" : "Fail";
            resp.Errors = errors;

            // StringEnumConverter writes enums such as ConnectionType by name instead of by number
            // in the logged JSON.
            var respJsonMsg = JsonConvert.SerializeObject(resp, new StringEnumConverter());
            logContext.Log.Information(respJsonMsg ?? "");

            return resp;
        }

        /// <summary>
        /// A proxy counts as used only when the default proxy does not bypass the target and maps
        /// it to a different URI; a target returned unchanged means a direct connection.
        /// </summary>
        private static bool IsProxyUsed(Uri targetUri, out Uri proxyUri)
        {
            var defaultProxyUri = WebRequestAdapter.GetDefaultProxiedUri(targetUri);
            if (!WebRequestAdapter.IsDefaultProxyBypassed(targetUri) && !targetUri.Equals(defaultProxyUri))
            {
                proxyUri = defaultProxyUri;
                return true;
            }

            proxyUri = null;
            return false;
        }
    }
}

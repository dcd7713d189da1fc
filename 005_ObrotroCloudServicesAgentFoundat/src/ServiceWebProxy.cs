using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Proxy;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    /// <summary>
    /// Web proxy for the agent services, which run without a user's Internet settings: the machine's WinHTTP proxy
    /// settings come first, and only when none are configured does the default proxy from SetDefaultProxy apply.
    /// The WinHTTP settings are read on every call, so a proxy set during setup applies to running services.
    /// </summary>
    public class ServiceWebProxy : IWebProxy
    {
        private static readonly char[] ListSeparators = { ';', ' ' };

        public ServiceWebProxy()
        {
            SetDefaultProxy();
        }

        /// <summary>
        /// Proxy used when no WinHTTP proxy is configured; null means a direct connection.
        /// </summary>
        public IWebProxy DefaultProxy { get; protected set; }

        public ICredentials Credentials { get; set; }

        /// <summary>
        /// The system (WinInet) proxy settings.
        /// </summary>
        protected virtual void SetDefaultProxy()
        {
            DefaultProxy = WebRequest.GetSystemWebProxy();
        }

        /// <summary>
        /// The WinHTTP proxy server string, e.g. "proxy:8080" or "http=proxy:8080;https=proxy:8443"; empty when none is set.
        /// </summary>
        public string GetProxy()
        {
            ReadConfiguration(out var proxy, out _);
            return proxy;
        }

        /// <summary>
        /// The WinHTTP bypass list entries, e.g. "&lt;local&gt;" and "*.example.com"; empty when none are set.
        /// </summary>
        public string[] GetProxyBypassList()
        {
            ReadConfiguration(out _, out var bypassList);
            return bypassList.Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Makes the proxy and bypass list the machine's WinHTTP proxy settings.
        /// </summary>
        public bool SetProxy(string proxy, string bypassList)
        {
            return NativeMethods.SetConfiguration(proxy, bypassList);
        }

        /// <summary>
        /// Switches the machine's WinHTTP settings to direct connections.
        /// </summary>
        public bool ClearProxy()
        {
            return NativeMethods.ResetConfiguration();
        }

        /// <summary>
        /// Which settings decide the connection to the destination; None when it is direct.
        /// </summary>
        public ProxySettingSource GetProxySource(Uri destination)
        {
            return Resolve(destination, out _);
        }

        public Uri GetProxy(Uri destination)
        {
            Resolve(destination, out var proxyUri);
            return proxyUri;
        }

        public bool IsBypassed(Uri host)
        {
            return Resolve(host, out _) == ProxySettingSource.None;
        }

        /// <summary>
        /// Gives the proxy for the destination, or the destination itself for a direct connection.
        /// </summary>
        private ProxySettingSource Resolve(Uri destination, out Uri proxyUri)
        {
            ReadConfiguration(out var proxy, out var bypassList);
            if (!string.IsNullOrWhiteSpace(proxy))
            {
                // A configured WinHTTP proxy decides alone, including which hosts go direct.
                proxyUri = IsListed(bypassList, destination) ? null : ProxyFor(proxy, destination);
                if (proxyUri == null)
                {
                    proxyUri = destination;
                    return ProxySettingSource.None;
                }

                return ProxySettingSource.WinHttp;
            }

            if (DefaultProxy != null && !DefaultProxy.IsBypassed(destination))
            {
                proxyUri = DefaultProxy.GetProxy(destination);
                if (proxyUri != null && proxyUri != destination)
                {
                    return ProxySettingSource.WinInet;
                }
            }

            proxyUri = destination;
            return ProxySettingSource.None;
        }

        private static void ReadConfiguration(out string proxy, out string bypassList)
        {
            proxy = string.Empty;
            bypassList = string.Empty;
            NativeMethods.GetConfiguration(ref proxy, ref bypassList);
        }

        /// <summary>
        /// The first proxy of the list that serves the destination's scheme: an entry "scheme=host:port" serves that
        /// scheme, a plain "host:port" serves all.
        /// </summary>
        private static Uri ProxyFor(string proxy, Uri destination)
        {
            foreach (var entry in proxy.Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = entry.IndexOf('=');
                if (separator < 0)
                {
                    return ToUri(entry);
                }

                if (string.Equals(entry.Substring(0, separator), destination.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return ToUri(entry.Substring(separator + 1));
                }
            }

            return null;
        }

        private static Uri ToUri(string proxy)
        {
            return new Uri(proxy.Contains("://") ? proxy : "http://" + proxy);
        }

        /// <summary>
        /// "&lt;local&gt;" matches host names without a dot; other entries match the host, or host:port, with * as a
        /// wildcard, e.g. "*.example.com" matches "api.example.com".
        /// </summary>
        private static bool IsListed(string bypassList, Uri destination)
        {
            return bypassList.Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries).Any(entry =>
            {
                if (string.Equals(entry, "<local>", StringComparison.OrdinalIgnoreCase))
                {
                    return !destination.Host.Contains(".");
                }

                var schemeEnd = entry.IndexOf("://", StringComparison.Ordinal);
                var pattern = "^" + Regex.Escape(schemeEnd < 0 ? entry : entry.Substring(schemeEnd + 3)).Replace(@"\*", ".*") + "$";
                return Regex.IsMatch(destination.Host, pattern, RegexOptions.IgnoreCase)
                       || Regex.IsMatch(destination.Authority, pattern, RegexOptions.IgnoreCase);
            });
        }
    }
}

/*
 * Measures how long each phase of one request to a service takes, either straight from this
 * machine or through a proxy, and separately asks an IP location service for the machine's public
 * address. Each public connection method creates a ConnectionResolution and then calls the private
 * steps in order: DNS, TCP, an optional CONNECT tunnel, TLS for https, and finally the HTTP GET.
 * Each step starts its own stopwatch and fills one entry of the result. Requests are written by
 * hand as HTTP/1.1 text on the socket stream. That way the same stream carries the tunnel, then
 * the TLS layer, then the GET, and every phase is timed on its own.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.NetworkPerformance
{
    /// <summary>
    /// Times each step of one request to a service: DNS lookup, TCP connect, the proxy's CONNECT tunnel, the TLS
    /// handshake and the HTTP response, all in milliseconds. A failing step ends the check and leaves its message
    /// in Error, with the steps done so far filled in.
    /// </summary>
    public static class NetworkPerformanceDebugHelper
    {
        /// <summary>
        /// Asks the IP location service which public address this machine's requests come from, through the proxy
        /// when one is given. The IPv4 address is preferred.
        /// </summary>
        public static async Task<string> GetLocalMachinePublicIp(string locateIpUri, IWebProxy proxy)
        {
            try
            {
                // UseProxy follows the null check, so a null proxy makes a direct request instead
                // of falling back to the system proxy settings.
                using (var handler = new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null })
                using (var client = new HttpClient(handler))
                {
                    var outgoingIp = JsonConvert.DeserializeObject<OutgoingIp>(await client.GetStringAsync(locateIpUri).ConfigureAwait(false));
                    // IPv6 is used only when the IPv4 field is null or empty; a null answer gives
                    // null through both null-conditional reads and is caught by the check below.
                    var publicIp = string.IsNullOrEmpty(outgoingIp?.PublicIpV4) ? outgoingIp?.PublicIpV6 : outgoingIp.PublicIpV4;
                    if (string.IsNullOrEmpty(publicIp))
                    {
                        throw new OutgoingIpResolutionException($"No public IP address in the answer of {locateIpUri}");
                    }

                    return publicIp;
                }
            }
            catch (Exception e) when (!(e is DiagnosticException))
            {
                // Exceptions that are DiagnosticException pass the filter above unchanged.
                // Anything else, such as an HTTP status failure or a JSON error, is rewrapped with
                // the message of its base exception.
                throw new OutgoingIpResolutionException($"Failed to get the public IP address from {locateIpUri}: {e.GetBaseException().Message}");
            }
        }

        /// <summary>
        /// Connects straight to the service. With badRequestOrNotFoundExpected, a 400 or 404 answer also counts as
        /// success, for addresses that only show the service is reachable.
        /// </summary>
        public static async Task<ConnectionResolution> ConnectionResolution(Uri serviceUri, bool badRequestOrNotFoundExpected)
        {
            var resolution = new ConnectionResolution { ConnectionType = ConnectionType.Internet, Direct = new Direct() };
            try
            {
                resolution.Direct.Dns = await ResolveDns(serviceUri.DnsSafeHost).ConfigureAwait(false);
                // The address string from the DNS step is parsed back so the TcpClient can be
                // created for the matching family, IPv4 or IPv6.
                var address = IPAddress.Parse(resolution.Direct.Dns.Ip);
                using (var tcpClient = new TcpClient(address.AddressFamily))
                {
                    resolution.Direct.Tcp = await ConnectTcp(tcpClient, address, serviceUri.Port).ConfigureAwait(false);
                    Stream stream = tcpClient.GetStream();
                    // Only https adds a TLS layer; for http the GET goes out on the plain network
                    // stream.
                    if (serviceUri.Scheme == Uri.UriSchemeHttps)
                    {
                        var sslStream = new SslStream(stream);
                        resolution.Tls = await HandshakeTls(sslStream, serviceUri.DnsSafeHost).ConfigureAwait(false);
                        stream = sslStream;
                    }

                    // The request target is the path and query, e.g. "/api/status?x=1". The Host
                    // header is the authority, which includes the port only when it is not the
                    // scheme's default.
                    resolution.HttpResponse = await GetResponse(stream, serviceUri.PathAndQuery, serviceUri.Authority, badRequestOrNotFoundExpected).ConfigureAwait(false);
                }
            }
            catch (DiagnosticException e)
            {
                resolution.Error = e.Message;
            }

            return resolution;
        }

        /// <summary>
        /// Connects to the service through the proxy: an https service through a CONNECT tunnel, an http service by
        /// asking the proxy for the absolute address.
        /// </summary>
        public static async Task<ConnectionResolution> ConnectionResolutionWithProxy(Uri serviceUri, Uri proxyUri, bool badRequestOrNotFoundExpected)
        {
            var resolution = new ConnectionResolution { ConnectionType = ConnectionType.Proxy, Proxy = new ProxyEntry() };
            try
            {
                resolution.Proxy.Dns = await ResolveDns(proxyUri.DnsSafeHost).ConfigureAwait(false);
                var address = IPAddress.Parse(resolution.Proxy.Dns.Ip);
                using (var tcpClient = new TcpClient(address.AddressFamily))
                {
                    resolution.Proxy.Tcp = await ConnectTcp(tcpClient, address, proxyUri.Port).ConfigureAwait(false);
                    Stream stream = tcpClient.GetStream();
                    if (serviceUri.Scheme == Uri.UriSchemeHttps)
                    {
                        // The tunnel target always includes the port, e.g. "svc.example.com:443".
                        // The TLS handshake and GET then run over the same socket stream, so the
                        // proxy sees only the CONNECT.
                        resolution.Proxy.HttpConnect = await OpenTunnel(stream, serviceUri.Host + ":" + serviceUri.Port).ConfigureAwait(false);
                        var sslStream = new SslStream(stream);
                        resolution.Tls = await HandshakeTls(sslStream, serviceUri.DnsSafeHost).ConfigureAwait(false);
                        resolution.HttpResponse = await GetResponse(sslStream, serviceUri.PathAndQuery, serviceUri.Authority, badRequestOrNotFoundExpected).ConfigureAwait(false);
                    }
                    else
                    {
                        resolution.HttpResponse = await GetResponse(stream, serviceUri.AbsoluteUri, serviceUri.Authority, badRequestOrNotFoundExpected).ConfigureAwait(false);
                    }
                }
            }
            catch (DiagnosticException e)
            {
                resolution.Error = e.Message;
            }

            return resolution;
        }

        private static async Task<DnsEntry> ResolveDns(string host)
        {
            var stopwatch = Stopwatch.StartNew();
            IPAddress[] addresses;
            try
            {
                addresses = await Dns.GetHostAddressesAsync(host).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new DnsException($"DNS resolution of {host} failed: {e.GetBaseException().Message}");
            }

            // The first IPv4 address wins; otherwise the first address of any family is taken. An
            // empty result gives null and fails below. The recorded time covers only the lookup.
            var address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
            if (address == null)
            {
                throw new DnsException($"DNS resolution of {host} returned no address");
            }

            return new DnsEntry { Fqdn = host, Ip = address.ToString(), Time = stopwatch.ElapsedMilliseconds };
        }

        private static async Task<TcpEntry> ConnectTcp(TcpClient tcpClient, IPAddress address, int port)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                await tcpClient.ConnectAsync(address, port).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new TcpException($"TCP connection to {address}:{port} failed: {e.GetBaseException().Message}");
            }

            // The local end point, read after connecting, gives the source address and port that
            // the operating system chose for this connection.
            var local = (IPEndPoint)tcpClient.Client.LocalEndPoint;
            return new TcpEntry
            {
                DstIp = address.ToString(),
                DstPort = port,
                SrcIp = local.Address.ToString(),
                SrcPort = local.Port,
                Time = stopwatch.ElapsedMilliseconds
            };
        }

        private static async Task<HttpConnect> OpenTunnel(Stream stream, string authority)
        {
            var stopwatch = Stopwatch.StartNew();
            string statusLine;
            try
            {
                var request = Encoding.ASCII.GetBytes($"CONNECT {authority} HTTP/1.1\r\nHost: {authority}\r\n\r\n");
                await stream.WriteAsync(request, 0, request.Length).ConfigureAwait(false);
                // Only the status line of the proxy's answer is kept; its headers are read only to
                // reach the end of the head.
                statusLine = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None)[0];
            }
            catch (Exception e)
            {
                throw new ProxyHttpException($"HTTP CONNECT to {authority} through the proxy failed: {e.GetBaseException().Message}");
            }

            // Every status other than 200 counts as a refusal, including 0 from a status line that
            // could not be parsed, and 407 when the proxy wants credentials.
            if (StatusCode(statusLine) != 200)
            {
                throw new ProxyHttpException($"The proxy refused HTTP CONNECT to {authority}: {statusLine}");
            }

            return new HttpConnect { ResponseFromProxy = statusLine, HttpConnectTime = stopwatch.ElapsedMilliseconds };
        }

        private static async Task<TlsEntry> HandshakeTls(SslStream sslStream, string host)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // Without a validation callback, the default certificate checks apply, so a
                // certificate whose name or chain does not match fails here.
                await sslStream.AuthenticateAsClientAsync(host).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new SslException($"TLS handshake with {host} failed: {e.GetBaseException().Message}");
            }

            return new TlsEntry
            {
                SslProtocol = sslStream.SslProtocol,
                CipherSuite = sslStream.CipherAlgorithm,
                TlsHandShakeTime = stopwatch.ElapsedMilliseconds
            };
        }

        /// <summary>
        /// Sends a GET for the target and reads the whole response; the connection is closed after it.
        /// </summary>
        private static async Task<HttpResponseEntry> GetResponse(Stream stream, string target, string host, bool badRequestOrNotFoundExpected)
        {
            var stopwatch = Stopwatch.StartNew();
            var response = new MemoryStream();
            long firstByteTime;
            try
            {
                // Connection: close makes the server end the connection after the response, which
                // is what lets the read loop below stop at a read of 0.
                var request = Encoding.ASCII.GetBytes($"GET {target} HTTP/1.1\r\nHost: {host}\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(request, 0, request.Length).ConfigureAwait(false);
                await stream.FlushAsync().ConfigureAwait(false);

                var buffer = new byte[8192];
                var read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                // The first-byte time counts from before the request was written, so it includes
                // sending the request plus the server's wait.
                firstByteTime = stopwatch.ElapsedMilliseconds;
                while (read > 0)
                {
                    response.Write(buffer, 0, read);
                    read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                throw new HttpException($"HTTP request to {host} failed: {e.GetBaseException().Message}");
            }

            // The whole response, body included, is decoded as ASCII, but only the head is parsed.
            // When no blank line is found, e.g. for a truncated response, the whole text is
            // treated as the head.
            var text = Encoding.ASCII.GetString(response.ToArray());
            var headEnd = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            var lines = (headEnd < 0 ? text : text.Substring(0, headEnd)).Split(new[] { "\r\n" }, StringSplitOptions.None);
            // An empty response splits into one empty line, whose status code is 0, so it fails
            // here.
            var responseCode = StatusCode(lines[0]);
            if (responseCode == 0)
            {
                throw new HttpException($"HTTP request to {host} got no valid response");
            }

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                // A line with no colon, or one starting with a colon, is skipped.
                if (colon > 0)
                {
                    var name = line.Substring(0, colon).Trim();
                    var value = line.Substring(colon + 1).Trim();
                    // Repeated headers are joined with ", ", e.g. two Set-Cookie lines "a=1" and
                    // "b=2" give "a=1, b=2".
                    headers[name] = headers.TryGetValue(name, out var previous) ? previous + ", " + value : value;
                }
            }

            return new HttpResponseEntry
            {
                FirstByteTime = firstByteTime,
                HttpResponseTime = stopwatch.ElapsedMilliseconds,
                ResponseCode = responseCode,
                IsSuccessful = (responseCode >= 200 && responseCode < 300)
                               || (badRequestOrNotFoundExpected && (responseCode == 400 || responseCode == 404)),
                ResponseHeaders = headers
            };
        }

        /// <summary>
        /// Reads up to the blank line that ends a response head, and no further, so the tunnel stays unread.
        /// </summary>
        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                var next = stream.ReadByte();
                if (next < 0)
                {
                    // A connection closed before the blank line ends up, through OpenTunnel, as a
                    // ProxyHttpException carrying this message.
                    throw new IOException("The connection closed before the response head ended");
                }

                // Each byte becomes one char, which is enough for the ASCII text that the end
                // check compares.
                head.Append((char)next);
            }

            return head.ToString();
        }

        /// <summary>
        /// "HTTP/1.1 200 OK" gives 200; anything else gives 0.
        /// </summary>
        private static int StatusCode(string statusLine)
        {
            var parts = statusLine.Split(' ');
            // "HTTP/1.1 407 Proxy Authentication Required" gives 407, while an empty line (one
            // part) or "ICY 200 OK" (no HTTP/ prefix) gives 0.
            return parts.Length > 1 && parts[0].StartsWith("HTTP/", StringComparison.Ordinal) && int.TryParse(parts[1], out var code) ? code : 0;
        }
    }
}

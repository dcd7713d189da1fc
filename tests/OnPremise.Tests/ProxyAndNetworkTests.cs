/*
 * Covers three areas: proxy settings read from the machine's WinHTTP registry value, network
 * performance checks against a loopback listener or a closed port, and the lookup of an installed
 * product's name and version through Windows Installer registry keys. The proxy test writes its
 * registry value and deletes it in finally, and a final RetrieveProxy call checks the unconfigured
 * case. The network tests bind port 0 so the operating system picks a free port. The product test
 * writes Uninstall and UpgradeCodes keys, and then checks both a matching upgrade code and a
 * random one.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Models.NetworkPerformance;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.NetworkPerformance;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager;
using Xunit;

namespace OnPremise.Tests
{
    public class ProxyAndNetworkTests
    {
        /// <summary>
        /// Machine-wide key, under HKLM, where the WinHttpSettings value is written and then
        /// removed.
        /// </summary>
        private const string WinHttpKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections";

        /// <summary>The WinHttpSettings value as WinHTTP stores it: a 12-byte header, then length-prefixed proxy and bypass list.</summary>
        private static byte[] WinHttpSettings(string proxy, string bypassList)
        {
            // The header stays all zero. Each string follows as a 4-byte length from BitConverter,
            // then its UTF-8 bytes. For the proxy used below, 23 is stored at offset 12 and the
            // text fills offsets 16 to 38. The bypass list's length, 26, follows at 39, and the
            // array ends at 69 bytes.
            var bytes = new byte[12].ToList();
            foreach (var text in new[] { proxy, bypassList })
            {
                // GetByteCount gives the encoded length, which differs from string.Length once any
                // character is outside ASCII.
                bytes.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(text)));
                bytes.AddRange(Encoding.UTF8.GetBytes(text));
            }

            return bytes.ToArray();
        }

        [Fact]
        public void ProxyManager_And_ServiceWebProxy_FollowMachineWinHttpSettings()
        {
            // The 64-bit view puts the value where a 64-bit reader looks, whatever the bitness of
            // the test process; CreateSubKey opens the key writable and creates it if it is
            // missing.
            using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(WinHttpKey);
            key.SetValue("WinHttpSettings", WinHttpSettings("proxy.corp.example:3128", "<local>;*.internal.example"), RegistryValueKind.Binary);
            try
            {
                var configured = new ProxyManager().RetrieveProxy();
                Assert.True(configured.IsProxyConfigured);
                Assert.Equal("proxy.corp.example:3128", configured.ProxyServers);
                Assert.Equal("<local>;*.internal.example", configured.BypassList);

                var webProxy = new ServiceWebProxy();
                Assert.Equal(new Uri("http://proxy.corp.example:3128"), webProxy.GetProxy(new Uri("https://agenthub.cloud.example/api")));
                Assert.Equal(ProxySettingSource.WinHttp, webProxy.GetProxySource(new Uri("https://agenthub.cloud.example/api")));
                Assert.True(webProxy.IsBypassed(new Uri("https://logs.internal.example/")));
                // "fileserver" contains no dot, so it is matched by the "<local>" entry rather
                // than by the wildcard entry used on the line above.
                Assert.True(webProxy.IsBypassed(new Uri("http://fileserver/share")));
            }
            finally
            {
                // Deleted in finally so the setting cannot leak into other tests; the assertion
                // after the block relies on the value being gone.
                key.DeleteValue("WinHttpSettings");
            }

            Assert.False(new ProxyManager().RetrieveProxy().IsProxyConfigured);
        }

        [Fact]
        public async Task CheckNetworkPerformance_TimesDirectRequestToLocalService()
        {
            // Port 0 lets the operating system choose a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var server = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                using var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                // Reads lines until the blank line that ends the HTTP request head, or until end
                // of stream, which yields null, so the reply is only sent after the whole head has
                // arrived.
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
                {
                }

                // Content-Length 0 together with Connection: close lets the client finish reading
                // the response without waiting for more data.
                var response = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nX-Service: agenthub\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(response, 0, response.Length);
            });

            try
            {
                var log = new TestLogContext();
                // With badRequestOrNotFoundExpected set, the 404 is expected to count as a
                // successful response, as checked below.
                var result = await NetworkPerformanceCheckManager.CheckNetworkPerformance(new Uri($"http://127.0.0.1:{port}/api/ping"), log, badRequestOrNotFoundExpected: true);
                // Awaiting the server task surfaces any exception thrown inside it.
                await server;

                Assert.Equal(ConnectionType.Internet, result.ConnectionType);
                Assert.Equal("127.0.0.1", result.Direct.Dns.Ip);
                Assert.Equal(port, result.Direct.Tcp.DstPort);
                Assert.Equal("127.0.0.1", result.LocalIp);
                Assert.Equal(404, result.HttpResponse.ResponseCode);
                Assert.True(result.HttpResponse.IsSuccessful);
                Assert.Equal("agenthub", result.HttpResponse.ResponseHeaders["X-Service"]);

                // The public address lookup cannot succeed here, and any error fails the check even when the service answered.
                Assert.Equal("Fail", result.Result);
                Assert.Contains("locus.analytics.example", Assert.Single(result.Errors));
                Assert.Contains(log.Lines, line => line.Contains("\"ConnectionType\":\"Internet\""));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void CheckNetworkPerformance_ClosedPortReportsTcpFailure()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The port was free a moment ago and now has no listener, so the connection attempt is
            // refused.
            listener.Stop();

            // Result blocks synchronously, because this test method is not async.
            var result = NetworkPerformanceCheckManager.CheckNetworkPerformance(new Uri($"http://127.0.0.1:{port}/"), new TestLogContext()).Result;

            Assert.Equal("Fail", result.Result);
            Assert.Null(result.HttpResponse);
            Assert.Contains(result.Errors, error => error.StartsWith($"TCP connection to 127.0.0.1:{port} failed"));
        }

        [Fact]
        public void ProviderIdentity_FindsMsiNameAndVersionByUpgradeCode()
        {
            // Upgrade code {12345678-9ABC-DEF0-1234-56789ABCDEF0} and product code {0F1E2D3C-4B5A-6978-8796-A5B4C3D2E1F0},
            // in the packed form Windows Installer uses for key and value names.
            const string productCode = "{0F1E2D3C-4B5A-6978-8796-A5B4C3D2E1F0}";
            // The folder holds a single .msi file, and the expected product name is that file's
            // name without its extension.
            var installSource = TestEnvironment.NewFolder("msi");
            File.WriteAllText(Path.Combine(installSource, "ObrotroConnectorAgent.msi"), "msi");

            using var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using (var product = hklm.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode))
            {
                product.SetValue("DisplayVersion", "7.4.1");
                product.SetValue("InstallSource", installSource);
            }

            using (var upgradeCode = hklm.CreateSubKey(@"SOFTWARE\Classes\Installer\UpgradeCodes\87654321CBA90FED21436587A9CBED0F"))
            {
                upgradeCode.SetValue("C3D2E1F0A5B4879678695A4B3C2D1E0F", string.Empty);
            }

            // The upgrade code is given lowercase and without braces, while the keys above use the
            // packed form; the expected results show the lookup converts between the two.
            var identity = new ProviderIdentity("12345678-9abc-def0-1234-56789abcdef0", "Connector");
            Assert.Equal("ObrotroConnectorAgent", identity.Name);
            Assert.Equal("7.4.1", identity.Version);

            // A random GUID matches no UpgradeCodes entry, so the name falls back to the given
            // default and the version stays null.
            var unknown = new ProviderIdentity(Guid.NewGuid().ToString(), "Connector");
            Assert.Equal("Connector", unknown.Name);
            Assert.Null(unknown.Version);
        }
    }
}

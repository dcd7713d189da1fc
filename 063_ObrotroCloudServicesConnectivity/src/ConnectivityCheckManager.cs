/*
 * Runs groups of network connectivity checks for the agent and records the outcome in the shared
 * data object it was given. InitialConnectivitychecks runs only the three initial probes.
 * TestConnectivity adds certificate, allow-list host and Active Directory checks, gated by a
 * registry setting and flags. Both runs first set the process-wide default web proxy, optionally
 * wrap the checks in a pktmon capture, await every check task, and then write the failed results,
 * the overall status and any error message back into the shared data. An optional callback
 * receives each check's target, group label and task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ConnectivityCheck.Checks;
using Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages;
using Obrotro.CloudServices.SetupTools;

using Newtonsoft.Json.Linq;
using System.IO;

using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI
{
    /// <summary>
    /// Stateful: the flags and shared data are rewritten by each run, so concurrent runs on one
    /// instance would overwrite each other's results.
    /// </summary>
    public class ConnectivityCheckManager : IConnectivityCheckManager
    {
        /// <summary>
        /// Supplies the inputs (service URL format, download URL, allow-list location, logger) and
        /// receives the outputs (Results, CheckFailedErrorMessage, CheckStatus).
        /// </summary>
        private ConnectivityCheckSharedData _sharedData;
        /// <summary>
        /// Capture output is routed to the shared logger at debug level.
        /// </summary>
        private readonly PacketCapture _packetCapture;

        /// <summary>
        /// Set at the end of either run, including when the run ended in the catch block.
        /// </summary>
        public bool HasBeenRun { get; set; }
        /// <summary>
        /// Gates CertificateChecks, FqdnChecks and ActiveDirectoryChecks; cleared by
        /// InitialConnectivitychecks and read from the registry by TestConnectivity.
        /// </summary>
        private bool AdvancedConnectivityCheck { get; set; }

        /// <summary>
        /// Second gate for ActiveDirectoryChecks, which adds its check only when both this and
        /// AdvancedConnectivityCheck are true.
        /// </summary>
        private bool ADMisconfigCheck { get; set; }

        public ConnectivityCheckManager(ConnectivityCheckSharedData sharedData)
        {
            _sharedData = sharedData;
            _packetCapture = new PacketCapture(message => sharedData.Logger.Debug(message));
        }

        public async Task<bool> InitialConnectivitychecks(Action<string, string, Task<ConnectivityCheckResult>>? eventAction = null, bool packetCapture = false)
        {
            AdvancedConnectivityCheck = false;
            // Clearing Results up front means an exception later leaves an empty result list
            // rather than the previous run's failures.
            _sharedData.Results = new ResultItemViewModel[] { };
            var isSuccess = false;
            string capturePath = null;
            try
            {
                // The proxy must be set before any check is started, because the checks go through
                // WebRequest.DefaultWebProxy.
                ConfigureProxy();
                var connectivityChecks = new List<Task<ConnectivityCheckResult>>();
                List<ResultItemViewModel> results = new List<ResultItemViewModel>();
                if (packetCapture)
                {
                    capturePath = _packetCapture.StartPacketCapture();
                }
                // The finally block stops and converts the capture even when a check throws; an
                // exception from stopping or converting then reaches the outer catch.
                try
                {
                    // When eventAction is set, InitialTests has already awaited each of its tasks,
                    // so WhenAll only collects finished results.
                    connectivityChecks.AddRange(await InitialTests(eventAction));
                    foreach (var res in await Task.WhenAll(connectivityChecks))
                    {
                        results.Add(new ResultItemViewModel(res));
                    }
                }
                finally
                {
                    if (packetCapture)
                    {
                        _packetCapture.StopPacketCapture();
                        _packetCapture.ConvertPacketCapture(capturePath);
                    }
                }
                // Results with an empty Uri are dropped before both the pass/fail decision and the
                // failure list.
                results = results.Where(r => !string.IsNullOrEmpty(r.Uri)).ToList();
                // All returns true on an empty list, so a run in which every result lacked a Uri
                // counts as a success.
                if (results.All(r => r.IsSuccess))
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    isSuccess = true;
                }
                else
                {
                    // Builds one line per failure in the form "uri : target", joined by newlines.
                    var failedChecks = string.Join(Environment.NewLine, results.Where(r => !r.IsSuccess).Select(r => $"{r.Uri} : {r.Target}"));
                    _sharedData.Logger.Error($"Connectivity check error : failed check details {failedChecks}");
                }

                _sharedData.CheckFailedErrorMessage = null;
                // Only failures are kept for display; on full success this is an empty list.
                _sharedData.Results = results.Where(r => !r.IsSuccess).ToList();
                _sharedData.SharedConnectivityData.CheckStatus = isSuccess;
            }
            catch (Exception ex)
            {
                // Reached on exceptions from proxy setup, capture handling or check collection;
                // CheckStatus is left unchanged and Results stays empty.
                _sharedData.CheckFailedErrorMessage = Resources.Errors_RemoteConnectivityErrorExplanation;
                _sharedData.Logger.Error($"Connectivity check error, message {_sharedData.CheckFailedErrorMessage} details {ex.Message}");
                isSuccess = false;
            }

            HasBeenRun = true;

            return isSuccess;
        }
        public async Task<bool> TestConnectivity(Action<string, string, Task<ConnectivityCheckResult>>? eventAction = null, bool packetCapture = false)
        {
            // The registry default is 1, so the advanced checks run unless the setting exists with
            // another value.
            AdvancedConnectivityCheck = RegistryHelper.GetSetting<int>(SettingSection.Helper, "AdvancedConnectivityChecks", 1) == 1;
            // With this set to false, ActiveDirectoryChecks returns no checks during this run.
            ADMisconfigCheck = false;
            _sharedData.Results = new ResultItemViewModel[] { };
            var isSuccess = false;
            string capturePath = null;
            try
            {
                ConfigureProxy();
                var connectivityChecks = new List<Task<ConnectivityCheckResult>>();
                List<ResultItemViewModel> results = new List<ResultItemViewModel>();
                if (packetCapture)
                {
                    capturePath = _packetCapture.StartPacketCapture();
                }
                try
                {
                    // The initial tests finish first when a callback is given; the remaining
                    // groups are started after them and run concurrently.
                    connectivityChecks.AddRange(await InitialTests(eventAction));
                    connectivityChecks.AddRange(CertificateChecks(eventAction));
                    // FqdnChecks downloads the allow list synchronously; a download or parse
                    // failure throws here, the finally block stops the capture, and the outer
                    // catch records the error.
                    connectivityChecks.AddRange(FqdnChecks(eventAction));
                    connectivityChecks.AddRange(ActiveDirectoryChecks(eventAction));
                    foreach (var res in await Task.WhenAll(connectivityChecks))
                    {
                        results.Add(new ResultItemViewModel(res));
                    }
                }
                finally
                {
                    if (packetCapture)
                    {
                        _packetCapture.StopPacketCapture();
                        _packetCapture.ConvertPacketCapture(capturePath);
                    }
                }
                results = results.Where(r => !string.IsNullOrEmpty(r.Uri)).ToList();
                if (results.All(r => r.IsSuccess))
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    isSuccess = true;
                }
                else
                {
                    var failedChecks = string.Join(Environment.NewLine, results.Where(r => !r.IsSuccess).Select(r => $"{r.Uri} : {r.Target}"));
                    _sharedData.Logger.Error($"Connectivity check error : failed check details {failedChecks}");
                }

                _sharedData.CheckFailedErrorMessage = null;
                _sharedData.Results = results.Where(r => !r.IsSuccess).ToList();
                _sharedData.SharedConnectivityData.CheckStatus = isSuccess;
            }
            catch (Exception ex)
            {
                _sharedData.CheckFailedErrorMessage = Resources.Errors_RemoteConnectivityErrorExplanation;
                _sharedData.Logger.Error($"Connectivity check error, message {_sharedData.CheckFailedErrorMessage} details {ex.Message}");
                isSuccess = false;
            }

            HasBeenRun = true;

            return isSuccess;
        }

        /// <summary>
        /// Starts three checks at once: agenthub and trust ping endpoints built from the service
        /// URL format, and a blob storage check on the download URL.
        /// </summary>
        private async Task<IList<Task<ConnectivityCheckResult>>> InitialTests(Action<string, string, Task<ConnectivityCheckResult>>? eventAction, CancellationToken token = default)
        {
            var connectivityCheckItems = new List<Task<ConnectivityCheckResult>>
                {
                    CheckConnectivity.ForWorkspacesApi(new Uri(GenerateServiceApiUri(_sharedData.GalnozoServiceUrlFormat,"agenthub", "root/ping")), Label.ConvertServiceFormatUri(_sharedData.GalnozoServiceUrlFormat)).ExecuteAsync(CancellationToken.None),
                    CheckConnectivity.ForWorkspacesApi(new Uri(GenerateServiceApiUri(_sharedData.GalnozoServiceUrlFormat, "trust", "root/ping")), Label.ConvertServiceFormatUri(_sharedData.GalnozoServiceUrlFormat)).ExecuteAsync(CancellationToken.None),
                    CheckConnectivity.ForBlobStorage(new Uri(_sharedData.DownloadUrl)).ExecuteAsync(CancellationToken.None)
                };
            // Awaits in list order only to fire the callback in sequence; without a callback the
            // tasks are returned still pending.
            foreach (var checkItem in connectivityCheckItems)
            {
                if (eventAction != null)
                {
                    // Awaiting each check in turn keeps the notifications in order without
                    // blocking the caller's thread.
                    eventAction.Invoke((await checkItem).Target, Resources.Connectivity_group_initial, checkItem);
                }
            }
            return connectivityCheckItems;
        }

        /// <summary>
        /// Returns an empty list unless advanced checks are on; otherwise starts one check per
        /// listed root certificate, passing the second tuple value through unchanged.
        /// </summary>
        private IList<Task<ConnectivityCheckResult>> CertificateChecks(Action<string, string, Task<ConnectivityCheckResult>>? eventAction, CancellationToken token = default)
        {
            var connectivityCheckItems = new List<Task<ConnectivityCheckResult>>();
            if (!AdvancedConnectivityCheck)
            {
                return connectivityCheckItems;
            }
            var certificatesToCheck = new[]
            {
                ("DigiCert Assured ID Root CA", "Root"),
                ("DigiCert Trusted Root G4", "Root"),
            };

            foreach (var certificateToCheck in certificatesToCheck)
            {
                // The task is started but not awaited, so the callback receives a pending task.
                var cert = new ConnectivityService().ForCertificates(certificateToCheck.Item1, certificateToCheck.Item2).ExecuteAsync(CancellationToken.None);
                connectivityCheckItems.Add(cert);
                if (eventAction != null)
                {
                    eventAction.Invoke(certificateToCheck.Item1, Resources.Connectivity_group_certificates, cert);
                }
            }
            return connectivityCheckItems;
        }

        /// <summary>
        /// Returns an empty list unless advanced checks are on; otherwise fetches a JSON allow list
        /// and starts one HTTPS check per host in it.
        /// </summary>
        private IList<Task<ConnectivityCheckResult>> FqdnChecks(Action<string, string, Task<ConnectivityCheckResult>>? eventAction, CancellationToken token = default)
        {
            var connectivityCheckItems = new List<Task<ConnectivityCheckResult>>();
            if (!AdvancedConnectivityCheck)
            {
                return connectivityCheckItems;
            }

            List<string> RequiredFqdnAllowList = new List<string>();
            using (WebClient client = new WebClient())
            {
                string json = client.DownloadString(_sharedData.FqdnAllowlist);
                // Reads the "AllowList" array under the "Connector Common" key. A missing key or
                // array makes the code throw, and that exception reaches the caller's catch.
                RequiredFqdnAllowList = JObject.Parse(json)["Connector Common"].SelectToken("AllowList")?.ToObject<List<string>>();
            }
            foreach (var fqdnToCheck in RequiredFqdnAllowList)
            {
                string uri = "https://" + fqdnToCheck;
                // Any of these six status codes passes, so a 403 or 404 reply is accepted the same
                // as 200.
                var fqdnCheck = CheckConnectivity.ForWebUrl(new Uri(uri), uri, new List<HttpStatusCode>
                      {
                        HttpStatusCode.OK,
                        HttpStatusCode.ServiceUnavailable,
                        HttpStatusCode.BadRequest,
                        HttpStatusCode.NotFound,
                        HttpStatusCode.Forbidden,
                        HttpStatusCode.NoContent
                      }).ExecuteAsync(CancellationToken.None);
                connectivityCheckItems.Add(fqdnCheck);
                if (eventAction != null)
                {
                    eventAction.Invoke(uri, Resources.Connectivity_group_fqdn, fqdnCheck);
                }
            }
            return connectivityCheckItems;
        }

        private IList<Task<ConnectivityCheckResult>> ActiveDirectoryChecks(Action<string, string, Task<ConnectivityCheckResult>>? eventAction, CancellationToken token = default)
        {
            var connectivityCheckItems = new List<Task<ConnectivityCheckResult>>();
            if (!AdvancedConnectivityCheck || !ADMisconfigCheck)
            {
                return connectivityCheckItems;
            }
            // Built with three null arguments and started immediately; its static Label names it
            // in the callback.
            var adDomainMisconfigCheck = new ActiveDirectoryConfigCheck(null, null, null).ExecuteAsync(CancellationToken.None);
            connectivityCheckItems.Add(adDomainMisconfigCheck);
            if (eventAction != null)
            {
                eventAction.Invoke(ActiveDirectoryConfigCheck.Label, Resources.Connectivity_group_active_directory, adDomainMisconfigCheck);
            }
            return connectivityCheckItems;
        }

        private static string GenerateServiceApiUri(string serviceAddressFormat, string serviceName, string path)
        {
            // If serviceAddressFormat is null or empty, use an empty string as the default value.
            var baseAddress = serviceAddressFormat?.Replace("https://service", $"https://{serviceName}") ?? string.Empty;

            try
            {
                return new UriBuilder(baseAddress) { Path = path }.Uri.AbsoluteUri;
            }
            catch (Exception)
            {
                return baseAddress;
            }
        }

        private string GenerateGeoServiceApiUrl(string serviceAddressFormat, string geo, string serviceName, string path)
        {
            if (string.IsNullOrEmpty(geo))
            {
                return GenerateServiceApiUri(serviceAddressFormat, serviceName, path);
            }

            if (!serviceAddressFormat.Contains("-geo"))
            {
                serviceAddressFormat = serviceAddressFormat.Replace("https://service", "https://service-geo");
            }
            var address = serviceAddressFormat
                .Replace("https://service", $"https://{serviceName}")
                .Replace("-geo", geo);

            return new UriBuilder(address) { Path = path }.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Runs the checks one after another; the first exception stops the loop, is written to the
        /// console, and the results gathered so far are returned.
        /// </summary>
        private async Task<IList<ResultItemViewModel>> AwaitAndProcessAsync(IEnumerable<IConnectivityCheck> tests)
        {
            var resultItems = new List<ResultItemViewModel>();
            try
            {
                foreach (var test in tests)
                {
                    resultItems.Add(new ResultItemViewModel(await test.ExecuteAsync(CancellationToken.None)));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return resultItems;
        }

        /// <summary>
        /// Starts every check without awaiting; an exception thrown while starting one stops the
        /// loop and returns the tasks already started.
        /// </summary>
        private IList<Task<ConnectivityCheckResult>> StartProcessing(IEnumerable<IConnectivityCheck> tests)
        {
            var taskList = new List<Task<ConnectivityCheckResult>>();
            try
            {
                foreach (var test in tests)
                {
                    taskList.Add(test.ExecuteAsync(CancellationToken.None));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return taskList;
        }

        public void LogConnectivityCheck(string uri, string description, bool isSuccess)
        {
            var message = $"Connectivity check to [{uri}] executed as a {(_sharedData.AsService ? "service" : "user")} {(isSuccess ? "Succeeded" : "Failed")}";
            message += isSuccess ? "" : $" reason: {description}";
            if (isSuccess)
            {
                _sharedData.Logger.Information(message);
            }
            else
            {
                _sharedData.Logger.Error(message);
            }
        }

        /// <summary>
        /// Sets or clears the process-wide default proxy from the stored proxy configuration,
        /// affecting every later WebRequest in the process.
        /// </summary>
        private void ConfigureProxy()
        {
            var proxyManager = new ProxyManager();
            ProxyModel configProxy = proxyManager.RetrieveProxy();

            // A proxy is configured
            if (configProxy.IsProxyConfigured)
            {
                // A blank bypass list becomes null; otherwise each ';'-separated entry is turned
                // into an anchored regex.
                string[] bypassList = string.IsNullOrWhiteSpace(configProxy.BypassList) ? null : configProxy.BypassList.Split(';').Select(WindowsBypassUriToRegex).ToArray();
                string proxyServers = configProxy.ProxyServers;
                if (!proxyServers.StartsWith("http://"))
                {
                    proxyServers = "http://" + proxyServers;
                }
                // The false argument means local addresses are not bypassed automatically, and the
                // proxy uses the process's default network credentials.
                WebRequest.DefaultWebProxy = new WebProxy(new Uri(proxyServers), false, bypassList, CredentialCache.DefaultNetworkCredentials);
            }
            else
            {
                // Clearing the proxy matters because a previous run may have set one.
                WebRequest.DefaultWebProxy = null;
            }
        }

        private static string WindowsBypassUriToRegex(string bypassUri)
        {
            bypassUri = bypassUri.Replace(".", "\\.").Replace("*", ".*");
            // the following are acceptable patterns (both of which would be Uri.ToString()):
            // aaa.com/, im.aaa.com/, *.bb.com/, www.bbb.com/, www.newbing.com:443/, https://news.baidu.com/
            if (!bypassUri.Contains("://"))
            {
                // covers the cases not leading with a URI scheme
                bypassUri = "((http|https)://)?" + bypassUri;
            }
            // Example: "*.bb.com" becomes "^((http|https)://)?.*\.bb\.com$"; an entry that already
            // contains "://" gets only the anchors.
            return "^" + bypassUri + "$";
        }
    }
}

/*
 * Runs a batch of network, messaging, certificate and web reachability checks and merges them with
 * results reported by registered providers into one list of result models. Check starts five
 * groups of checks at once, wraps each so that a failing group becomes a single failed entry, then
 * appends provider-reported results, drops ignored providers and can dump the list to a JSON file.
 * Every check group shares one overall timeout, which AddCancellation can link to an outside token
 * before the next Check call. AreProvidersReady is a separate readiness test built from
 * maintenance state, an installed-version registry value and the count of registered providers.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentLogger.Common;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging;
using Obrotro.CloudServices.AgentWatchDog.ServiceBus;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.AgentWatchDog.Wcf;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.ConnectivityCheck.Contracts;
using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using IRegistry = Obrotro.CloudServices.AgentFoundation.Common.Registry.IRegistry;
using ConnectivityCheckContent = Obrotro.CloudServices.ConnectivityCheck.Contracts.Models.ConnectivityCheckContent;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    [ErrorHandlingBehavior]
    internal sealed class ConnectivityCheckProvider : IConnectivityCheckProvider, ICancellableProvider
    {
        /// <summary>
        /// The remaining dependencies come from the constructor; the optional ones get default
        /// instances there when they are not supplied.
        /// </summary>
        private readonly ILogContext _logContext;
        private readonly IProviderMessaging _providerMessaging;
        private readonly IAgentWatchDogSettings _agentWatchDogSettings;
        private readonly IConfiguration _configuration;
        private readonly IServiceClientFactory _serviceClientFactory;
        /// <summary>
        /// Overall limit for one Check call; every check group is cancelled through it.
        /// </summary>
        private readonly TimeSpan _overalltimeout = TimeSpan.FromMinutes(6);
        /// <summary>
        /// Extra, shorter limit that applies only to the messaging check, which is linked under the
        /// overall limit.
        /// </summary>
        private readonly TimeSpan _individualtimeout = TimeSpan.FromMinutes(5);
        private readonly IRegistry _registry;
        private readonly IConnectorStatus _connectorStatus;

        private const string AgentWatchDogServiceName = "AgentWatchDog";
        /// <summary>
        /// Stays None until AddCancellation is called; Check then uses only the overall timeout
        /// instead of linking to this token.
        /// </summary>
        private CancellationToken _processCancellationToken = CancellationToken.None;
        private readonly IProviderConnectivityService _providerConnectivityService;
        private readonly IConnectivityService _connectivityService;
        /// <summary>
        /// Left null when not injected; GetMessagingCheck then builds a new messaging check on each
        /// call.
        /// </summary>
        private readonly IConnectivityCheck _messagingConnectivityCheck;
        private const string UriPathDelimiter = "/";

        public ConnectivityCheckProvider(
          IAgentWatchDogSettings settings,
          IConfiguration configuration,
          ILogContext logContext,
          IProviderMessaging providerMessaging,
          IServiceClientFactory serviceClientFactory,
          IProviderConnectivityService providerConnectivityService,
          IConnectorStatus connectorStatus = null,
          IRegistry registry = null,
          IConnectivityService connectivityService = null,
          IConnectivityCheck messagingConnectivityCheck = null)
        {
            this._logContext = logContext;
            this._providerMessaging = providerMessaging;
            this._agentWatchDogSettings = settings;
            this._configuration = configuration;
            _serviceClientFactory = serviceClientFactory;
            _providerConnectivityService = providerConnectivityService;
            // Connector status and connectivity service fall back to new default instances, while
            // the registry may stay null and is passed as is to RegistryHelper.
            _connectorStatus = connectorStatus ?? new ConnectorStatus();
            _registry = registry;
            _connectivityService = connectivityService ?? new ConnectivityService();
            _messagingConnectivityCheck = messagingConnectivityCheck;
        }

        public async Task<List<ConnectivityCheckResultModel>> Check(CreateConnectivityCheckModel model)
        {
            List<ConnectivityCheckResultModel> returnedResults = new List<ConnectivityCheckResultModel>();
            try
            {
                // When an outside token was set, the overall source is linked to it and to a fresh
                // overall-timeout token, so whichever comes first cancels. The individual source
                // is linked under it, so the messaging check stops after 5 minutes or when the
                // overall limit hits, whichever is first.
                using (CancellationTokenSource aggregateSource = _processCancellationToken == CancellationToken.None
                    ? new CancellationTokenSource(this._overalltimeout)
                    : CancellationTokenSource.CreateLinkedTokenSource(_processCancellationToken, new CancellationTokenSource(this._overalltimeout).Token))
                using (CancellationTokenSource individualSource = CancellationTokenSource.CreateLinkedTokenSource(aggregateSource.Token, new CancellationTokenSource(this._individualtimeout).Token))
                {
                    _logContext.Log.Verbose($"Watchdog: ConnectivityCheckProvider: Received request for Check() by {model.CallerType}");

                    // Each Get call runs up to its first await as the array is built, so all five
                    // groups run concurrently. The Select is lazy and is only enumerated by
                    // Task.WhenAll below, which wraps each task in AwaitAndProcessAsync.
                    var checks = new[]
                    {
                        GetLocalChecks(aggregateSource.Token),
                        GetMessagingCheck(individualSource.Token),
                        GetCertificateChecks(aggregateSource.Token),
                        GetTenantChecks(aggregateSource.Token),
                        GetFqdnChecks(aggregateSource.Token),
                    }.Select(AwaitAndProcessAsync);

                    // AwaitAndProcessAsync catches every exception, so this await does not throw
                    // for a failed group. Results are appended in the fixed order local,
                    // messaging, certificate, tenant, FQDN.
                    foreach (var results in (await Task.WhenAll(checks).ConfigureAwait(false)))
                    {
                        returnedResults.AddRange(results);
                    }

                    // Provider results read synchronously are flagged IsConnectivity; a null
                    // result or a null Results collection adds nothing.
                    var providerConnectivityResults = _providerConnectivityService.GetProviderConnectivity();
                    providerConnectivityResults?.Results?.ToList()?.ForEach(c => returnedResults.Add(new ConnectivityCheckResultModel
                    {
                        Name = c.Name,
                        Provider = c.ProviderName,
                        Version = c.ProviderVersion,
                        Description = c.Description,
                        Target = c.TargetUri,
                        Label = c.Label,
                        IsSuccess = c.IsSuccess,
                        IsConnectivity = true
                    }));

                    // Asynchronous provider data results are flagged IsProviderConnectivity
                    // instead and keep their localized content entries as new content objects.
                    var providerConnectivityDataResults = await _providerConnectivityService.GetConnectivityDataResultsAsync(aggregateSource.Token).ConfigureAwait(false);
                    providerConnectivityDataResults?.ToList()?.ForEach(c => returnedResults.Add(new ConnectivityCheckResultModel
                    {
                        Name = c.Name,
                        Provider = c.ProviderName,
                        Version = c.ProviderVersion,
                        Description = c.Description,
                        Target = c.TargetUri,
                        Label = c.Label,
                        IsSuccess = c.IsSuccess,
                        IsProviderConnectivity = true,
                        Content = c.Content?.Select(content => new ConnectivityCheckContent
                        {
                            LanguageTag = content.LanguageTag,
                            Message = content.Message
                        }).ToList()
                    }));

                    // Filtering runs before the diagnostic dump, so the written file matches the
                    // returned list.
                    IgnoreProviders(returnedResults);

                    DoConnectivityDataDiagnostic(returnedResults);

                    return returnedResults;
                }
            }
            catch (OperationCanceledException ex)
            {
                // A timeout or failure after the check groups have finished leaves their results
                // in the list, unfiltered by IgnoreProviders, and they are returned below.
                _logContext.Log.Error("Watchdog: ConnectivityCheckProvider: Request for Check() timed out with exception: {0}", ex);
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Watchdog: ConnectivityCheckProvider: Request for Check() failed with exception: {0}", ex);
            }

            // The caller never gets an empty list: when nothing was collected, a single entry with
            // IsSuccess false is returned.
            return returnedResults.Any() ? returnedResults : new List<ConnectivityCheckResultModel>() { new ConnectivityCheckResultModel { IsSuccess = false } };
        }

        /// <summary>
        /// Outside maintenance, readiness is just whether the components are installed. In
        /// maintenance it also needs the registered provider count to reach the configured count,
        /// e.g. 3 configured and 2 registered gives false, 3 registered gives true.
        /// </summary>
        public Task<bool> AreProvidersReady()
        {
            var inMaintenance = _connectorStatus.InMaintenance;
            var installedVersion = RegistryHelper.GetInstalledVersion("{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}", _registry);
            // Components count as installed only when the version read for the product code is
            // non-empty and differs from the specific version string it is compared with.
            var componentsInstalled = !string.IsNullOrEmpty(installedVersion) && installedVersion != "0.0.0.1";
            var registeredFromConfigurationCount = _configuration.ProvidersRegisteredForHealthChecksCount;
            // A null provider list is replaced by an empty one, so the count is 0 and the join
            // below prints nothing.
            var currentProvidersAlreadyRegisteredCount = _providerMessaging.ProvidersRegistered ?? new List<string>();

            _logContext.Log.Information(
                string.Format("AreProvidersReady: " +
                " InMaintenance: {0}," +
                " IsComponentsInstalled: {1}," +
                " ProvidersRegisteredFromConfigurationCount: {2}" +
                " CurrentProvidersAlreadyRegisteredCount: {3}, Providers: [{4}].",
                inMaintenance,
                componentsInstalled,
                registeredFromConfigurationCount,
                currentProvidersAlreadyRegisteredCount?.Count,
                string.Join(", ", currentProvidersAlreadyRegisteredCount)));

            if (!inMaintenance)
            {
                return Task.FromResult(componentsInstalled);
            }

            if (!componentsInstalled)
            {
                return Task.FromResult(false);
            }

            // We are ready when a certain number of providers are registered.
            return Task.FromResult(currentProvidersAlreadyRegisteredCount?.Count >= registeredFromConfigurationCount);
        }

        /// <summary>
        /// Converts one group's raw results to models. Label falls back to Provider, then to Name,
        /// e.g. a result with no label and provider "X" gets label "X". Any exception, including
        /// cancellation, is logged and turned into one failed model whose description prefers the
        /// inner exception's message.
        /// </summary>
        private async Task<IList<ConnectivityCheckResultModel>> AwaitAndProcessAsync(Task<IEnumerable<ConnectivityCheckResult>> task)
        {
            List<ConnectivityCheckResultModel> results = new List<ConnectivityCheckResultModel>();

            try
            {
                var connectivityCheckResults = await task.ConfigureAwait(false);

                results.AddRange(connectivityCheckResults.Select(r => new ConnectivityCheckResultModel
                {
                    Provider = r.Provider,
                    Version = r.Version,
                    Name = r.Name,
                    Target = r.Target,
                    IsSuccess = r.IsSuccess,
                    Description = r?.Description,
                    Label = r.Label ?? r.Provider ?? r.Name
                }));
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Watchdog: ConnectivityCheckProvider: Request for Check() failed with exception: {0}", ex);
                results.Add(new ConnectivityCheckResultModel
                {
                    IsSuccess = false,
                    Description = ex.InnerException?.Message ?? ex.Message,
                });
            }

            return results;
        }

        /// <summary>
        /// Runs only when the registry setting HealthDataDiagnostic equals 1 (default 0). It then
        /// writes the list as indented JSON under the common application data folder, named with
        /// the UTC time to the second, so two calls in the same second write to the same file name.
        /// Errors are logged and never reach Check.
        /// </summary>
        private void DoConnectivityDataDiagnostic(List<ConnectivityCheckResultModel> connectivityCheckResultModel)
        {
            try
            {
                var isHealthDataDiagnostic = RegistryHelper.GetSetting<int>(SettingSection.AgentFoundation, "HealthDataDiagnostic", 0, _registry) == 1;

                if (isHealthDataDiagnostic)
                {
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\WorkspaceCloud\HealthData");

                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    using (StreamWriter file = File.CreateText(Path.Combine(folder, $"HealthData_Local_{DateTime.UtcNow:yyyyMMddHHmmss}.json")))
                    {
                        JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
                        {
                            Formatting = Newtonsoft.Json.Formatting.Indented
                        });

                        serializer.Serialize(file, connectivityCheckResultModel);
                    }
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"v: Exception " + ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Removes results whose Provider matches any entry of the semicolon-separated registry
        /// setting, ignoring case; e.g. "A;b" removes providers "a" and "B". Results with a null
        /// Provider are kept, since split entries are never null. An empty setting changes nothing,
        /// and errors are only logged.
        /// </summary>
        private void IgnoreProviders(List<ConnectivityCheckResultModel> connectivityCheckResultModel)
        {
            try
            {
                var ignoredProviders = RegistryHelper.GetSetting<string>(SettingSection.AgentFoundation, "IgnoredConnectivityProviders", string.Empty, _registry);

                if (!string.IsNullOrEmpty(ignoredProviders))
                {
                    _logContext.Log.Information("Ignored connectivity providers " + ignoredProviders);
                    var ignoredArr = ignoredProviders.Split(';').ToList();
                    connectivityCheckResultModel.RemoveAll(c => ignoredArr.Contains(c.Provider, StringComparer.InvariantCultureIgnoreCase));
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Error while executing IgnoreProviders: Exception " + ex.GetBaseException().Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Run the following HTTP(S) non-certificate checks
        /// 1. Blob Storage endpoint
        /// 2. Relay Queue HTTP(S) endpoint
        /// 3. Service API Endpoints
        /// </summary>
        private async Task<IEnumerable<ConnectivityCheckResult>> GetLocalChecks(CancellationToken token)
        {
            // The branch-integration address format replaces the normal one when
            // BranchIntegrationUtils says so for the agent hub service; GetTenantChecks makes the
            // same choice.
            var serviceAddressFormat = BranchIntegrationUtils.UseBranchIntegrationFormat(RegistryHelper.AgentHubServiceName, _agentWatchDogSettings) ?
                _agentWatchDogSettings.RegistrySettings.BranchIntegrationServiceAddressFormat :
                _agentWatchDogSettings.RegistrySettings.ServiceAddressFormat;

            // Blob storage is checked against the download URL and the service bus against an
            // HTTPS form of the log queue connection string. Either URI can be null when its
            // source cannot be parsed.
            List<IConnectivityCheck> connectivityChecks = new List<IConnectivityCheck>
            {
                _connectivityService.ForBlobStorage(ConvertDownloadUrlToUri(_agentWatchDogSettings)),
                _connectivityService.ForServiceBus(GenerateHttpUriFromConnectionString(_agentWatchDogSettings.LogQueueConnectionString)),
            };

            var apis = new[]
            {
                RegistryHelper.AgentHubServiceName,
                RegistryHelper.TrustServiceName,
                RegistryHelper.RegistryServiceName,
                RegistryHelper.MessagingServiceName,
                "identity",
                "ticketing",
                "credentialwallet",
            };

            // Adds one ping check per service name, seven in all, each built by
            // GenerateServiceApiUri on the root/ping path, with a label derived from the address
            // format.
            foreach (string api in apis)
            {
                connectivityChecks.Add(_connectivityService.ForWorkspacesApi(GenerateServiceApiUri(serviceAddressFormat, api, "root/ping"), Label.ConvertServiceFormatUri(serviceAddressFormat)));
            }

            var results = await Task.WhenAll(
                connectivityChecks.Select(c => c.ExecuteAsync(token))).ConfigureAwait(false);

            // Only failed results are logged, and results are returned whatever their status.
            foreach (var result in results)
            {
                if (!result.IsSuccess)
                {
                    _logContext.Log.Information(
                        $"Connectivity Check Result from {AgentWatchDogServiceName} for uri " +
                        $"{result.Target} : {(result.IsSuccess ? GaEventState.Success : GaEventState.Failed)}");
                }
            }

            return results;
        }

        private async Task<IEnumerable<ConnectivityCheckResult>> GetMessagingCheck(CancellationToken token)
        {
            // Uses the shared individual token, so this single check can be cut off before the
            // others. Its result is logged whether it passed or failed and is wrapped into a
            // one-item sequence.
            var result = await (_messagingConnectivityCheck ?? new MessagingConnectivityCheck(_agentWatchDogSettings, _serviceClientFactory, _logContext)).ExecuteAsync(token).ConfigureAwait(false);
            _logContext.Log.Information($"Connectivity Check Result from {AgentWatchDogServiceName} for uri " +
                $"{result.Target} : {(result.IsSuccess ? GaEventState.Success : GaEventState.Failed)}");

            return new[] { result };
        }

        private async Task<IEnumerable<ConnectivityCheckResult>> GetCertificateChecks(CancellationToken token)
        {
            // Certificate, tenant and FQDN checks run only with AdvancedConnectivityChecks;
            // otherwise each returns an empty list, which adds nothing to Check's output.
            if (!_configuration.AdvancedConnectivityChecks)
            {
                return new List<ConnectivityCheckResult>();
            }

            // Each check names a certificate by subject and a store name, two in "Root" and two in
            // "CA".
            var checks = new List<IConnectivityCheck>
            {
                _connectivityService.ForCertificates("DigiCert Assured ID Root CA", "Root"),
                _connectivityService.ForCertificates("DigiCert SHA2 Assured ID Code Signing CA", "Root"),
                _connectivityService.ForCertificates("DigiCert Trusted Root G4", "CA"),
                _connectivityService.ForCertificates("DigiCert Trusted G4 Code Signing RSA4096 SHA384 2021 CA1", "CA"),
            };

            var results = await Task.WhenAll(
                checks.Select(c => c.ExecuteAsync(token))).ConfigureAwait(false);

            foreach (var result in results)
            {
                if (!result.IsSuccess)
                {
                    _logContext.Log.Information(
                        $"Certificate Check Result from {AgentWatchDogServiceName} for certificate " +
                        $"{result.Target} : {(result.IsSuccess ? GaEventState.Success : GaEventState.Failed)}");
                }
            }

            return results;
        }

        private async Task<IEnumerable<ConnectivityCheckResult>> GetTenantChecks(CancellationToken token)
        {
            var customerName = _agentWatchDogSettings.RegistrySettings.CustomerName;

            // Tenant checks also need a customer name; a null or empty name skips them.
            if (!_configuration.AdvancedConnectivityChecks || string.IsNullOrEmpty(customerName))
            {
                return new List<ConnectivityCheckResult>();
            }

            var serviceAddressFormat = BranchIntegrationUtils.UseBranchIntegrationFormat(RegistryHelper.AgentHubServiceName, _agentWatchDogSettings) ?
                _agentWatchDogSettings.RegistrySettings.BranchIntegrationServiceAddressFormat :
                _agentWatchDogSettings.RegistrySettings.ServiceAddressFormat;

            var checks = new List<IConnectivityCheck>();
            foreach (string tenantUri in GenerateTenantUris(serviceAddressFormat, customerName))
            {
                // The URI has "*" replaced by the customer name, while the unreplaced string is
                // passed as the check's second argument. Only HTTP 200 counts as success here.
                checks.Add(_connectivityService.ForWebUrl(new Uri(tenantUri.Replace("*", customerName)), tenantUri, HttpStatusCode.OK));
            }

            var results = await Task.WhenAll(
                checks.Select(c => c.ExecuteAsync(token))).ConfigureAwait(false);

            foreach (var result in results)
            {
                if (!result.IsSuccess)
                {
                    _logContext.Log.Information(
                        $"Tenant Check Result from {AgentWatchDogServiceName} for uri " +
                        $"{result.Target} : {(result.IsSuccess ? GaEventState.Success : GaEventState.Failed)}");
                }
            }

            return results;
        }

        private async Task<IEnumerable<ConnectivityCheckResult>> GetFqdnChecks(CancellationToken token)
        {
            if (!_configuration.AdvancedConnectivityChecks)
            {
                return new List<ConnectivityCheckResult>();
            }

            var checks = new List<IConnectivityCheck>();

            // Seventeen fixed HTTPS endpoints are probed.
            var fqdnUris = new[]
            {
                "https://resourceprovider.apps.cloud.us",
                "https://wem.cloud.com",
                "https://global.g.nssvc.net",
                "https://azure.g.nssvc.net",
                "https://aws-us-e-rdvz.g.nssvc.net",
                "https://aws-us-w-rdvz.g.nssvc.net",
                "https://www.d-trust.net/",
                "https://cacerts.digicert.com",
                "https://obrotro.cloud.com",
                "https://ap-s.cloud.com",
                "https://us.cloud.com",
                "https://eu.cloud.com",
                "https://accounts.cloud.com/",
                "https://www.microsoft.com",
                "https://www.google.com",
                "https://dl.cacerts.digicert.com/DigiCertAssuredIDRootCA.crt",
                "https://dl.cacerts.digicert.com/DigiCertSHA2AssuredIDCodeSigningCA.crt",
            };

            foreach (string fqdnUri in fqdnUris)
            {
                // Both HTTP 200 and 503 count as success for these endpoints, unlike the tenant
                // checks.
                checks.Add(_connectivityService.ForWebUrl(new Uri(fqdnUri), fqdnUri, new[] { HttpStatusCode.OK, HttpStatusCode.ServiceUnavailable }));
            }

            var results = await Task.WhenAll(
                checks.Select(c => c.ExecuteAsync(token))).ConfigureAwait(false);

            foreach (var result in results)
            {
                if (!result.IsSuccess)
                {
                    _logContext.Log.Information(
                        $"Web URL Check Result from {AgentWatchDogServiceName} for uri " +
                        $"{result.Target} : {(result.IsSuccess ? GaEventState.Success : GaEventState.Failed)}");
                }
            }

            return results;
        }

        private Uri GenerateServiceApiUri(string serviceAddressFormat, string serviceName, string path)
        {
            string uri = serviceAddressFormat?.Replace("https://service", $"https://{serviceName}") ?? string.Empty;

            try
            {
                return new UriBuilder(uri) { Path = path }.Uri;
            }
            catch (Exception)
            {
                _logContext.Log.Error("Service check does not have the service address format");
                return null;
            }
        }

        private Uri GenerateHttpUriFromConnectionString(string connectionString)
        {
            try
            {
                // Takes the first semicolon segment containing "Endpoint=" and keeps the text
                // between its first and second '='. A missing Endpoint segment gives an empty
                // string.
                var uriString = connectionString?.Split(';').FirstOrDefault(s => s.Contains("Endpoint="))?.Split('=')[1] ?? string.Empty;
                // Parsing as an absolute URI makes an empty or relative endpoint throw into the
                // catch, which returns null.
                var uri = new Uri(uriString, UriKind.Absolute);
                // Only the scheme changes to HTTPS; host and path stay, so a service bus endpoint
                // becomes an HTTPS address on the same host.
                var builder = new UriBuilder(uriString) { Scheme = Uri.UriSchemeHttps };
                _logContext.Log.Information($"Generated HTTP endpoint from connection string: '{builder.Uri}'");
                return builder.Uri;
            }
            catch (Exception)
            {
                _logContext.Log.Error("Unable to generate HTTP endpoint from connection string");
                return null;
            }
        }

        private static Uri ConvertDownloadUrlToUri(IAgentWatchDogSettings settings)
        {
            try
            {
                var url = settings.RegistrySettings.DownloadUrl;
                // A trailing slash is added when missing. A null URL throws here and an empty or
                // malformed one fails to parse; both end in the catch and return null.
                Uri aUri = url.EndsWith("/") ? new Uri(url) : new Uri(url + '/');
                return !string.IsNullOrEmpty(url) ? aUri : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static List<string> GenerateTenantUris(string format, string customerName)
        {
            // Matches a dot and letters directly before a slash or the end, so in a format whose
            // host ends in ".us/" the first match is ".us". Earlier host labels followed by
            // another dot do not match.
            var regex = new Regex(@"\.[a-zA-Z]+(?=\/|$)");
            var match = regex.Match(format);

            if (match.Value == ".jp")
            {
                // A ".jp" or ".us" suffix selects that region's pair of tenant URIs; any other
                // suffix, or no match, falls through to the default pair.
                return new List<string>()
                {
                    $"https://{customerName}.citrixcloud.jp",
                    $"https://{customerName}.citrixdata.jp"
                };
            }

            if (match.Value == ".us")
            {
                return new List<string>()
                {
                    $"https://{customerName}.cloud.us",
                    $"https://{customerName}.citrixdata.us"
                };
            }

            return new List<string>()
            {
                $"https://{customerName}.cloud.com",
                $"https://{customerName}.citrixdata.com"
            };
        }

        /// <summary>
        /// Only stores the token; it takes effect on the next Check call, which links it with the
        /// overall timeout.
        /// </summary>
        public void AddCancellation(CancellationToken cancellationToken) => _processCancellationToken = cancellationToken;
    }
}

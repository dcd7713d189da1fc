/*
 * Supplies the watchdog agent's settings from three sources. Values fetched from remote services
 * or local host APIs are cached through the inherited GetValue. Plain registry values are read or
 * written through the data access object on every access. Build versions and the signing key come
 * from the injected configuration and secure settings. Each cached property hands GetValue a cache
 * key, a fetch method that returns a ValueRetrievalResult, a validator for the fetched object, an
 * expiration and a retry span. The fetch methods catch their own exceptions and report failure as
 * an error result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentLogger.Common;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Settings.Cache;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;
using Obrotro.CloudServices.Trust.Api.Models;
using Newtonsoft.Json;
using ContractModelsAgentProcess = Obrotro.CloudServices.AgentHub.ApiClient.AgentProcessModel;

namespace Obrotro.CloudServices.AgentWatchDog.Settings
{
    public class AgentWatchDogSettings : PersistentCache, IAgentWatchDogSettings, ICommonSettingsWithCache
    {
        /// <summary>
        /// Retry span given to GetValue by the messaging address, resource location, FQDN, IP and
        /// log queue properties.
        /// </summary>
        private static readonly TimeSpan RetrySpan = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Expiration for the agent process list, which uses its own longer lifetime and the slower
        /// AgentHub retry span below.
        /// </summary>
        private static readonly TimeSpan AgentProcessListExpiration = TimeSpan.FromMinutes(30);
        private static readonly TimeSpan RetrySpanForAgentHub = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Expiration for resource location, FQDN, IP and log queue; set once in the constructor,
        /// 60 minutes unless a caller supplies one.
        /// </summary>
        private readonly TimeSpan _defaultExpiration;
        private readonly IServiceClientFactory _serviceClientFactory;
        private readonly IDataAccess _dataAccess;
        private readonly ISecureSettings _secureSettings;
        private readonly ILogContext _logContext;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Only dataAccess and defaultExpiration are optional; a missing dataAccess is replaced
        /// with a new DataAccess built on the same log context.
        /// </summary>
        public AgentWatchDogSettings(
            IServiceClientFactory serviceClientFactory,
            ILogContext logContext,
            ISettings registrySettings,
            ISecureSettings secureSettings,
            IConfiguration configuration,
            IDataAccess dataAccess = null,
            TimeSpan? defaultExpiration = null) : base(logContext)
        {
            _serviceClientFactory = serviceClientFactory;
            _secureSettings = secureSettings;
            _logContext = logContext;
            _configuration = configuration;
            RegistrySettings = registrySettings;
            _dataAccess = dataAccess ?? new DataAccess(logContext, null);
            // Starts as Unknown so callers treat the watchdog state as not yet decided until
            // something assigns Enabled or Disabled.
            EnabledState = AgentWatchDogEnabled.Unknown;
            _defaultExpiration = defaultExpiration ?? TimeSpan.FromMinutes(60);
        }

        #region IAgentWatchDogSettings

        public ISettings RegistrySettings { get; }

        /// <summary>
        /// Expiration comes from MessagingSettingExpiration, which rereads the registry each time
        /// this property is evaluated, so a registry change takes effect on the next call.
        /// </summary>
        public string MessagingAddress =>
            (string)GetValue(AgentWatchDogSettingNames.MessagingAddress,
                GetMessagingServiceAddress,
                IsMessagingServiceAddressValid,
                MessagingSettingExpiration, RetrySpan);

        public string ResourceLocationId =>
            (string)GetValue(AgentWatchDogSettingNames.ResourceLocationId,
                GetResourceLocationId,
                IsResourceLocationIdValid,
                _defaultExpiration, RetrySpan);

        public string Fqdn =>
            (string)GetValue(AgentWatchDogSettingNames.Fqdn,
                GetFqdn,
                IsFqdnValid,
                _defaultExpiration, RetrySpan);

        public IPAddress Ip => (IPAddress)GetValue(AgentWatchDogSettingNames.Ip,
            GetIp,
            IsIpValid,
            _defaultExpiration, RetrySpan);

        /// <summary>
        /// Shares the LogQueue cache key with LogQueueName, so one fetch of the queue model serves
        /// both properties.
        /// </summary>
        public string LogQueueConnectionString
        {
            get
            {
                var logQueueObject = GetValue(AgentWatchDogSettingNames.LogQueue,
                    GetLogQueue,
                    IsLogQueueValid,
                    _defaultExpiration,
                    RetrySpan);

                // A null or non-LogQueue value from the cache is logged as a warning and yields
                // null rather than an exception.
                if (!(logQueueObject is LogQueue logQueue))
                {
                    _logContext.Log.Warning("Unable to cast object: {0} to LogQueue.", logQueueObject == null ? "null" : logQueueObject.ToString());
                    return null;
                }

                return logQueue?.ConnectionString;
            }
        }

        public string LogQueueName
        {
            get
            {
                var logQueueObject = GetValue(AgentWatchDogSettingNames.LogQueue,
                    GetLogQueue,
                    IsLogQueueValid,
                    _defaultExpiration,
                    RetrySpan);
                
                // Unlike the connection string getter, this uses a direct cast, so only a LogQueue
                // or null is expected back from the cache here.
                return ((LogQueue) logQueueObject)?.Name;
            }
        }

        /// <summary>
        /// The cached value is the filtered sequence built in GetAgentProcess, refreshed every 30
        /// minutes and retried at one-minute spacing.
        /// </summary>
        public IEnumerable<AgentProcessModel> GetAgentProcessList =>
            (IEnumerable<AgentProcessModel>) GetValue(AgentWatchDogSettingNames.AgentProcessList,
                GetAgentProcess,
                IsAgentProcessValid,
                AgentProcessListExpiration,
                RetrySpanForAgentHub);

        public TimeSpan IntervalBeforeFirstStatusCheck => TimeSpan.FromSeconds(60);

        public TimeSpan IntervalBeforeNextStatusCheck => TimeSpan.FromHours(1);

        /// <summary>
        /// Windows sends log off event to all users of the machine taking the maintenance window into consideration, so assuming
        /// 5 minutes is reasonable time to wait even for the users to get the notification and get logged off.
        /// </summary>
        public int MaxMaintenanceWaitTimeMinutes => 5;

        public string BootstrapperVersion => _configuration.EdgeServiceVersion;
        
        public string ComponentsVersion => _configuration.EdgeServiceComponentsVersion;
        
        public string PrerequisitesVersion => _configuration.EdgeServicePrerequisitesVersion;

        /// <summary>
        /// Derived from the registry restart interval; for example an interval of 300 yields 600.
        /// </summary>
        public int RebootMessageTimeoutSeconds => RegistryHelper.MachineRestartInterval * 2;

        public string AuthenticationSigningKey
        {
            get
            {
                return _secureSettings.AuthenticationSigningKey;
            }
            set
            {
                _secureSettings.AuthenticationSigningKey = value;
            }
        }

        /// <summary>
        /// Stored as text under AgentFoundation, written with the default DateTime.ToString and
        /// parsed with DateTime.TryParse; an empty or unparsable value reads back as null, and
        /// assigning null writes an empty string.
        /// </summary>
        public DateTime? RebootDateTime
        {
            get
            {
                var value = _dataAccess.GetRegistryValue<string>(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "RebootDateTime", string.Empty);
                return DateTime.TryParse(value, out DateTime res) ? res : (DateTime?)null;
            }
            set
            {
                _dataAccess.SetRegistryValue(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "RebootDateTime", value?.ToString() ?? string.Empty);
            }
        }

        /// <summary>
        /// Unlike RebootDateTime, this uses the round-trip "o" format on write and RoundtripKind on
        /// read, so the DateTimeKind is kept; empty or unparsable text reads as null.
        /// </summary>
        public DateTime? DeleteReceived
        {
            get
            {
                var value = _dataAccess.GetRegistryValue<string>(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "DeleteReceived", string.Empty);
                if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, null,
                    DateTimeStyles.RoundtripKind, out var res))
                {
                    return res;
                }

                return null;
            }
            set
            {
                _dataAccess.SetRegistryValue(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "DeleteReceived", value?.ToString("o") ?? string.Empty);
            }
        }

        /// <summary>
        /// Read-only and parsed with the invariant "g" TimeSpan format; for example "2:00:00:00"
        /// gives two days and "1:30:00" gives 90 minutes, while a missing or malformed value falls
        /// back to one day.
        /// </summary>
        public TimeSpan UninstallWait
        {
            get
            {
                var value = _dataAccess.GetRegistryValue<string>(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration",
                    "UninstallWait", string.Empty);
                if (!TimeSpan.TryParseExact(value, @"g", CultureInfo.InvariantCulture, out TimeSpan res))
                {
                    res = TimeSpan.FromDays(1);
                }

                return res;
            }
        }

        /// <summary>
        /// A value that is not a parsable GUID, including the empty default, reads as null;
        /// assigning null clears it to an empty string.
        /// </summary>
        public Guid? RebootMessageId
        {
            get
            {
                var value = _dataAccess.GetRegistryValue<string>(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "RebootMessageId", string.Empty);
                return Guid.TryParse(value, out Guid res) ? res : (Guid?)null;
            }
            set
            {
                _dataAccess.SetRegistryValue(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "RebootMessageId", value?.ToString() ?? string.Empty);
            }
        }

        /// <summary>
        /// Status of Watchdog that indicates if it is enabled/disabled/unknown:
        /// Unknown: Operation is retried until status is known.
        /// Disabled: Periodic status updation is disabled
        /// Enabled: Periodic status updation is enabled
        /// </summary>
        public AgentWatchDogEnabled EnabledState { get; set; }

        
        /// <summary>
        /// <see cref="Common.Models.RebootReason"/> - why the server was rebooted
        /// </summary>
        public RebootReason? RebootReason
        {
            // Parsed by enum name; an empty or unknown name gives null instead of a default
            // member.
            get
            {
                var value = _dataAccess.GetRegistryValue<string>(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "RebootReason", string.Empty);
                return Enum.TryParse(value, out RebootReason res) ? res : (RebootReason?)null;
            }
            set
            {
                _dataAccess.SetRegistryValue(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "RebootReason", value?.ToString() ?? string.Empty);
            }
        }

        /// <summary>
        /// Gets a flag indicating whether auto reboot is disabled.
        /// </summary>
        /// <remarks>
        /// Auto reboot is disabled when the value is set to 1.
        /// </remarks>
        public bool AutoRebootDisabled => _dataAccess.GetRegistryValue<int>(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration",
            "AutoRebootDisabled", 0) == 1;

        /// <summary>
        /// Gets the expiration of the cached messaging address.
        /// </summary>
        public TimeSpan MessagingSettingExpiration
        {
            // Unless the registry text parses with the given invariant format, the expiration
            // falls back to four minutes.
            get
            {
                var value = _dataAccess.GetRegistryValue<string>(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
                    "MessagingSettingExpiration", string.Empty);
                if (!TimeSpan.TryParseExact(value, @"T", CultureInfo.InvariantCulture, out TimeSpan res))
                {
                    res = TimeSpan.FromMinutes(4);
                }

                return res;
            }
        }

        /// <summary>
        /// Gets a flag indicating whether auto install of cloud connector like ccta, ccwa, ccwpa newexperience Agent is disabled.
        /// </summary>
        /// <remarks>
        /// new installation is disabled when the value is set to 1.
        /// </remarks>
        public bool NewInstallingSomethingDisabled => _dataAccess.GetRegistryValue<int>(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration",
            "NewInstallingSomethingDisabled", 0) == 1;

        /// <summary>
        /// The message broker is enabled when the value is set to 1.
        /// </summary>
        public bool IsMessageBrokerEnabled => _dataAccess.GetRegistryValue<int>(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation",
            "MessageBrokerEnabled", 0) == 1;
        #endregion IAgentWatchDogSettings

        /// <summary>
        /// Builds a service key descriptor from the registry identity and the given target URL,
        /// then signs it with the secure signing key; any exception is logged as a warning and the
        /// caller gets null.
        /// </summary>
        public string GetSignedKey(string url)
        {
            try
            {
                var signingAlgorithm = RegistrySettings.ServiceKeySigningAlgorithm;
                var serviceKeyDescriptor = new CwsServiceKeyDescriptor()
                {
                    InstanceId = RegistrySettings.EdgeServerId,
                    ServiceName = RegistrySettings.RegisteredServiceName,
                    SigningAlgorithm = CwsSigningAlgorithm.IsValid(signingAlgorithm) ? signingAlgorithm : "CC-RSA-SHA256-2",
                    TargetUrl = url
                };

                // The handler is disposed as soon as the key is created, so each call builds its
                // own handler.
                using (var serviceKeyHandler = new CwsServiceKeyHandler(GetAuthenticationSigningKey()))
                {
                    return serviceKeyHandler.CreateKey(serviceKeyDescriptor);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning("Failed to get signed key. : {0}", ex);
                return null;
            }
        }

        /// <summary>
        /// Wraps the secure settings read so a failure there is logged as an error and yields null
        /// rather than an exception.
        /// </summary>
        private string GetAuthenticationSigningKey()
        {
            try
            {
                return _secureSettings.AuthenticationSigningKey;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Getting AuthenticationSigningKey failed: {0}.", ex);
                return null;
            }
        }

        /// <summary>
        /// Initialization only resolves the service profile; errors are logged inside
        /// VerifyAndSetServiceProfile and not rethrown.
        /// </summary>
        public Task InitAsync(CancellationToken cancellation) => VerifyAndSetServiceProfile(cancellation);

        /// <summary>
        /// Asks the messaging service at endpoints/connecturl for its connect URL; a non-success
        /// status, an empty URL or any exception becomes an error result.
        /// </summary>
        private async Task<ValueRetrievalResult> GetMessagingServiceAddress(CancellationToken cancellationToken)
        {
            try
            {
                // Both the client and the response are disposed when the block exits, after the
                // body has been read.
                using (var serviceClient = _serviceClientFactory.CreateServiceClient(RegistryHelper.MessagingServiceName, RegistrySettings.EnableGlobalMessagingUrl))
                using (var response = await serviceClient.RawGetAsync(cancellationToken, @"endpoints/connecturl").ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _logContext.Log.Warning("Getting MessagingServiceAddress failed: {0} - {1}", (int)response.StatusCode, response.ReasonPhrase);

                        return ValueRetrievalResult.Error();
                    }

                    // Reads only the MessagingConnectUrl property from the JSON body, keeping its
                    // string type from the anonymous template; other properties are ignored.
                    var messages = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync().ConfigureAwait(false),
                        new { MessagingConnectUrl = string.Empty });
                    if (string.IsNullOrEmpty(messages.MessagingConnectUrl))
                    {
                        _logContext.Log.Warning("Getting MessagingServiceAddress failed: Messaging returned an empty connection URI.");
                        return ValueRetrievalResult.Error();
                    }

                    _logContext.Log.Information("Messaging connection URL : {0}", messages.MessagingConnectUrl);
                    return new ValueRetrievalResult
                    {
                        State = ValueState.Ok,
                        Value = messages.MessagingConnectUrl
                    };
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Getting MessagingServiceAddress failed: {0}.", ex);
                return ValueRetrievalResult.Error();
            }
        }

        /// <summary>
        /// The fetched string must parse as an absolute URI; a relative path such as "connect" is
        /// rejected.
        /// </summary>
        private static bool IsMessagingServiceAddressValid(object address) => Uri.TryCreate((string)address, UriKind.Absolute, out Uri _);

        /// <summary>
        /// Fetches this edge server's record from AgentHub inside a log transaction and returns its
        /// Location; a missing client, a null record or any exception produces an error result.
        /// </summary>
        private async Task<ValueRetrievalResult> GetResourceLocationId(CancellationToken cancellationToken)
        {
            using (_logContext.Transaction.Start())
            {
                try
                {
                    using (var agentHubClient = _serviceClientFactory.CreateAgentHubClient())
                    {
                        if (agentHubClient == null)
                        {
                            _logContext.Log.Error("Getting ResourceLocationId failed: no valid agentHubClient.");
                            return ValueRetrievalResult.Error();
                        }

                        var edgeServerModel = await agentHubClient.GetEdgeServerAsync(RegistrySettings.EdgeServerId, cancellationToken).ConfigureAwait(false);
                        if (edgeServerModel == null)
                        {
                            _logContext.Log.Error("Getting ResourceLocationId failed: 'null' response from agentHubClient.GetEdgeServerAsync.");
                            return ValueRetrievalResult.Error();
                        }

                        // The location is returned as Ok even if blank; IsResourceLocationIdValid
                        // is what rejects a null or whitespace value.
                        var locationId = edgeServerModel.Location;
                        _logContext.Log.Information("ResourceLocationId : " + locationId);
                        return new ValueRetrievalResult
                        {
                            State = ValueState.Ok,
                            Value = locationId
                        };
                    }
                }
                catch (HttpResponseException httpResEx)
                {
                    _logContext.Log.Error("Getting ResourceLocationId failed: {0} {1}.",
                        (int)httpResEx.Response.StatusCode,
                        httpResEx.Response.ReasonPhrase);
                    return ValueRetrievalResult.Error();
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("Getting ResourceLocationId failed: {0}.", ex);
                    return ValueRetrievalResult.Error();
                }
            }
        }

        private static bool IsResourceLocationIdValid(object resourceLocationId) => !string.IsNullOrWhiteSpace((string)resourceLocationId);

        /// <summary>
        /// Queries Trust only when the registry has no profile name; an empty string counts as
        /// already set and is logged as a customer without a service profile.
        /// </summary>
        private async Task VerifyAndSetServiceProfile(CancellationToken cancellation)
        {
            try
            {
                using (_logContext.Transaction.Start())
                {
                    var serviceProfileName = RegistrySettings.ServiceProfileName;

                    if (serviceProfileName == null)
                    {
                        _logContext.Log.Warning("ServiceProfileName not set, querying Trust");

                        using (var trustClient = _serviceClientFactory.GetTrustClient())
                        {
                            PublicKeyCollection keys = await trustClient.GetPublicKeysInfo(RegistrySettings.RegisteredServiceName, RegistrySettings.EdgeServerId, cancellationToken: cancellation).ConfigureAwait(false);

                            // A null key collection leaves the registry untouched, so the Trust
                            // query is repeated on the next initialization.
                            if (keys == null)
                            {
                                _logContext.Log.Warning("Getting ServiceProfileName failed");
                                return;
                            }

                            // Writes the profile back to the registry settings so later runs find
                            // it without calling Trust.
                            RegistrySettings.ServiceProfileName = serviceProfileName = keys.ServiceProfile;
                        }
                    }

                    _logContext.Log.Information("ServiceProfileName: {0}", string.IsNullOrEmpty(serviceProfileName) ? "not a service profile customer" : serviceProfileName);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Getting ServiceProfileName failed: {0}.", ex);
            }
        }

        /// <summary>
        /// Fetches the log queue connection from AgentHub and wraps the connection string and queue
        /// name in a LogQueue; only the queue name is written to the log.
        /// </summary>
        private async Task<ValueRetrievalResult> GetLogQueue(CancellationToken cancellationToken)
        {
            try
            {
                LogQueueConnectionModel logQueueConnectionModel;
                using (var agentHubClient = _serviceClientFactory.CreateAgentHubClient())
                {
                    if (agentHubClient == null)
                    {
                        _logContext.Log.Error("Getting LogQueue failed: no valid agentHubClient.");
                        return ValueRetrievalResult.Error();
                    }

                    logQueueConnectionModel = await agentHubClient.GetLogQueueConnectionAsync(cancellationToken).ConfigureAwait(false);
                }

                // A null model is logged at information level but still returned as an error
                // result.
                if (logQueueConnectionModel == null)
                {
                    _logContext.Log.Information("LogQueue : null");
                    return ValueRetrievalResult.Error();
                }

                _logContext.Log.Information("LogQueue : {QueueName:\"" + logQueueConnectionModel.QueueName + "\"}");

                var result = new LogQueue
                {
                    ConnectionString = logQueueConnectionModel.ConnectionString,
                    Name = logQueueConnectionModel.QueueName
                };

                return new ValueRetrievalResult
                {
                    State = ValueState.Ok,
                    Value = result
                };
            }
            catch (HttpResponseException httpRespEx)
            {
                // When the failed response is present its body and reason phrase are logged;
                // otherwise the exception itself is logged.
                if (httpRespEx.Response != null)
                {
                    var content = await httpRespEx.Response?.Content.ReadAsStringAsync();
                    content = content != null ? "Content: " + content : "<no content>";
                    _logContext.Log.Error("Getting LogQueue failed with reason " + httpRespEx.Response.ReasonPhrase + " : " + content + ".");
                }
                else
                {
                    _logContext.Log.Error($"Getting LogQueue failed : {httpRespEx}.");
                }

                // This path reports Error with an empty LogQueue as its value, unlike the other
                // failure paths, which use ValueRetrievalResult.Error(); IsLogQueueValid rejects
                // the empty queue either way.
                return new ValueRetrievalResult
                {
                    State = ValueState.Error,
                    Value = new LogQueue()
                };
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"Getting LogQueue failed: {ex}.");
                return ValueRetrievalResult.Error();
            }
        }

        /// <summary>
        /// Both the connection string and the name must be non-blank; a queue missing either one
        /// fails validation.
        /// </summary>
        private bool IsLogQueueValid(object value) => value is LogQueue queue && !string.IsNullOrWhiteSpace(queue.ConnectionString) && !string.IsNullOrWhiteSpace(queue.Name);

        /// <summary>
        /// Runs synchronously and returns a completed task; the host name gets the domain appended
        /// unless it already ends with it.
        /// </summary>
        private Task<ValueRetrievalResult> GetFqdn(CancellationToken cancellationToken)
        {
            try
            {
                var hostDomain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                var hostName = Dns.GetHostName();

                // An empty domain makes EndsWith true, so a machine outside a domain keeps its
                // bare host name; "host1" in "dom.local" becomes "host1.dom.local".
                if (!hostName.EndsWith(hostDomain))
                {
                    hostName += '.' + hostDomain;
                }

                _logContext.Log.Information("Fqdn : " + hostName);
                return Task.FromResult(new ValueRetrievalResult
                {
                    State = ValueState.Ok,
                    Value = hostName
                });
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Getting Fqdn failed: " + ex.Message + ".");
                return Task.FromResult(ValueRetrievalResult.Error());
            }
        }

        private static bool IsFqdnValid(object fqdn) => !string.IsNullOrWhiteSpace((string)fqdn);

        /// <summary>
        /// Resolves the local host name and takes the first IPv4 address; a host with only IPv6
        /// addresses yields an Ok result whose value is null, which IsIpValid then rejects.
        /// </summary>
        private Task<ValueRetrievalResult> GetIp(CancellationToken cancellationToken)
        {
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                var ipAddress = host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                _logContext.Log.Information($"Ip : {ipAddress}");

                return Task.FromResult(new ValueRetrievalResult
                {
                    State = ValueState.Ok,
                    Value = ipAddress
                });
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"Getting Ip failed: {ex}.");
                return Task.FromResult(ValueRetrievalResult.Error());
            }
        }

        private static bool IsIpValid(object ip) => ip != null;

        /// <summary>
        /// Fetches the agent processes from AgentHub and keeps only entries whose name contains
        /// ".msi" and which have a service name.
        /// </summary>
        private async Task<ValueRetrievalResult> GetAgentProcess(CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<AgentProcessModel> agentProcessList;
                using (var agentHubClient = _serviceClientFactory.CreateAgentHubClient())
                {
                    // A missing client is turned into an exception so it reaches the general catch
                    // below and becomes an error result.
                    if (agentHubClient == null)
                        throw new HttpException("Getting Agent Process failed: No valid agentHubClient.");

                    // The response items are copied to a list before the client is disposed; a
                    // null response or null items leave the list null.
                    agentProcessList = (await agentHubClient.GetAgentProcessesAsync(cancellationToken).ConfigureAwait(false))?.Items?.ToList();
                }

                if (agentProcessList == null)
                    throw new HttpException("Agent Process List : null");

                // LINQ defers the filter, so it runs again each time the cached sequence is
                // enumerated, including the Any() check in IsAgentProcessValid. Every occurrence
                // of ".msi" is removed from the name, so "AgentX.msi" becomes "AgentX".
                var allAgentInstallerAndServiceNames = agentProcessList
                    .Where(a => a.Name.Contains(".msi") && !string.IsNullOrWhiteSpace(a.ServiceName))
                    .Select(a => new ContractModelsAgentProcess
                    {
                        Name = a.Name.Replace(".msi", ""),
                        ProcessName = a.ProcessName,
                        Id = a.Id,
                        ServiceName = a.ServiceName
                    });

                return new ValueRetrievalResult
                {
                    State = ValueState.Ok,
                    Value = allAgentInstallerAndServiceNames
                };
            }
            catch (HttpResponseException httpRespEx)
            {
                // The response body is read only when both the response and its content are
                // present; otherwise the exception is logged as is.
                if (httpRespEx.Response?.Content != null)
                {
                    var content = await httpRespEx.Response?.Content.ReadAsStringAsync();
                    content = content != null ? "Content: " + content : "<no content>";
                    _logContext.Log.Error("Getting Agent Processes failed with reason " + httpRespEx.Response.ReasonPhrase + " : " + content + ".");
                }
                else
                {
                    _logContext.Log.Error($"Getting Agent Processes failed : {httpRespEx}.");
                }
                return ValueRetrievalResult.Error();
            }
            catch (Exception e)
            {
                // Any other exception, including those thrown above for a missing client or null
                // list, is logged with its message only.
                _logContext.Log.Error($"Error obtaining Agent Processes from AgentHub, message={e.Message}");
                return ValueRetrievalResult.Error();
            }
        }

        /// <summary>
        /// Rejects null and empty sequences, so a list where no entry passes the .msi and
        /// service-name filter fails validation.
        /// </summary>
        private bool IsAgentProcessValid(object value)
        {
            var agentProcessList = (IEnumerable<AgentProcessModel>)value;
            return agentProcessList != null && agentProcessList.Any();
        }
    }
}

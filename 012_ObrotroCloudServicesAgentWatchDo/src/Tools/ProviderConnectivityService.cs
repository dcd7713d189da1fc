/*
 * Reports whether the process of each listed agent is running on this machine, and collects the
 * connectivity checks that the providers run when they are asked over messaging.
 * GetProviderConnectivity matches the agent list against the process names that
 * PopulateProcessData fetches through PrivilegedCmdClient, unless the caller passes in both lists.
 * GetConnectivityDataResultsAsync sends a connectivity-test message through a handler and maps
 * each answer to a result model. A failure other than cancellation is logged and turned into an
 * empty result list, so callers get no exception from a failed check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentHub.ApiClient.Models;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers;
using Obrotro.CloudServices.AgentWatchDog.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    /// <summary>
    /// The providers' side of the connectivity checks: whether the process of each agent that AgentHub lists is running
    /// on this machine, and the checks that the registered providers run themselves when asked over the messaging
    /// endpoint.
    /// </summary>
    public sealed class ProviderConnectivityService : IProviderConnectivityService
    {
        private readonly ILogContext _logContext;
        private readonly IAgentWatchDogSettings _settings;
        private readonly IProviderMessaging _providerMessaging;

        public ProviderConnectivityService(ILogContext logContext, IAgentWatchDogSettings settings, IPrivilegedCmdClient privilegedCmdClient, IProviderMessaging providerMessaging)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _providerMessaging = providerMessaging ?? throw new ArgumentNullException(nameof(providerMessaging));
            // The privileged client is not null-checked and stays settable. With none set,
            // PopulateProcessData logs "no privileged client" and returns no processes, so every
            // agent reports not running unless the caller passes in process data.
            PrivilegedCmdClient = privilegedCmdClient;
        }

        public IPrivilegedCmdClient PrivilegedCmdClient { get; set; }

        public IRecoveryCmdClient RecoveryCmdClient { get; set; }

        /// <summary>
        /// One result per agent service: a success when a process of the agent's process name runs. An agent list that
        /// cannot be had gives no results.
        /// </summary>
        public HealthDataConnectivityCheckResultsModel GetProviderConnectivity(IList<AgentProcessModel> agentProcessList = null, IList<ProcessDataModel> processDataModel = null)
        {
            try
            {
                // Arguments the caller leaves null are taken from the settings. A null agent list
                // from the settings becomes an empty list, which gives an empty Results.
                agentProcessList = agentProcessList ?? _settings.GetAgentProcessList?.ToList() ?? new List<AgentProcessModel>();
                processDataModel = processDataModel ?? PopulateProcessData();
                // Process names go into a case-insensitive set, so a running "Agent" matches an
                // agent configured as "agent". Entries without a name are dropped.
                var running = new HashSet<string>(processDataModel.Where(p => p?.Name != null).Select(p => p.Name), StringComparer.OrdinalIgnoreCase);

                // Agents without a process name are skipped. Agents that share a service name (or,
                // without one, a process name), ignoring case, collapse to the first one listed:
                // "Svc" and "SVC" give one result. Every result is marked Critical whether or not
                // its process runs.
                return new HealthDataConnectivityCheckResultsModel
                {
                    Results = agentProcessList
                        .Where(a => !string.IsNullOrWhiteSpace(a?.ProcessName))
                        .GroupBy(a => a.ServiceName ?? a.ProcessName, StringComparer.OrdinalIgnoreCase)
                        .Select(g => g.First())
                        .Select(a => new HealthDataConnectivityCheckResultModel
                        {
                            ProviderName = a.Name,
                            Name = a.ServiceName,
                            TargetUri = a.ProcessName,
                            Label = a.ServiceName,
                            IsSuccess = running.Contains(a.ProcessName),
                            Description = running.Contains(a.ProcessName)
                                ? $"Process {a.ProcessName} is running."
                                : $"Process {a.ProcessName} is not running.",
                            Severity = ConnectivityCheckSeverity.Critical
                        })
                        .ToList()
                };
            }
            catch (Exception ex)
            {
                // Any exception, from the settings or from the process lookup, is logged and
                // answered with an empty list instead of reaching the caller.
                _logContext.Log.Error("ProviderConnectivityService: the provider processes could not be checked: {0}", ex.Message);
                return new HealthDataConnectivityCheckResultsModel { Results = new List<HealthDataConnectivityCheckResultModel>() };
            }
        }

        /// <summary>
        /// The processes running on this machine, as the privileged service lists them; none when it cannot be asked.
        /// </summary>
        public IList<ProcessDataModel> PopulateProcessData()
        {
            try
            {
                // The null-conditional call leaves result null when no client is set, and the next
                // check treats that like a failed call.
                var result = PrivilegedCmdClient?.GetProcessesHealthData();
                if (result == null || !result.IsSuccess)
                {
                    _logContext.Log.Warning("ProviderConnectivityService: no process data: {0}", result?.ErrorMessage ?? "no privileged client");
                    return new List<ProcessDataModel>();
                }

                // Each process entry is converted to the AgentHub model, and entries that convert
                // to null are dropped.
                return result.ResultObject.Select(p => p.ToAgentHubProcessDataModel()).Where(p => p != null).ToList();
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning("ProviderConnectivityService: no process data: {0}", ex.Message);
                return new List<ProcessDataModel>();
            }
        }

        /// <summary>
        /// Asks every registered provider to run its own connectivity checks. A provider that fails to answer adds
        /// nothing; cancellation is passed on.
        /// </summary>
        public async Task<IList<HealthDataConnectivityCheckResultModel>> GetConnectivityDataResultsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A new handler is built for each call from the log context, messaging and
                // settings that the service holds.
                var handler = new RemoteConnectivityCheckHandler(_logContext, _providerMessaging, _settings);
                var results = await handler.ExecuteAsync(AgentMessageType.CheckConnectivityTest, cancellationToken).ConfigureAwait(false);
                // The answer's Version fills both ProviderVersion and Version. A missing Content
                // list stays null and does not become an empty list.
                return results.Select(r => new HealthDataConnectivityCheckResultModel
                {
                    ProviderName = r.Provider,
                    ProviderVersion = r.Version,
                    Version = r.Version,
                    Name = r.Name,
                    Description = r.Description,
                    TargetUri = r.Target,
                    Label = r.Label,
                    IsSuccess = r.IsSuccess,
                    Content = r.Content?.Select(c => new HealthDataConnectivityCheckContent { LanguageTag = c.LanguageTag, Message = c.Message }).ToList()
                }).ToList();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so that the caller sees it instead of an empty list.
                throw;
            }
            catch (Exception ex)
            {
                // Other failures leave no partial results: the whole call returns an empty list.
                _logContext.Log.Error("ProviderConnectivityService: the providers' connectivity checks failed: {0}", ex.Message);
                return new List<HealthDataConnectivityCheckResultModel>();
            }
        }
    }
}

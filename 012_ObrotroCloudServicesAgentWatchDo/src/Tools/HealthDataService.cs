/*
 * GetService builds the service and starts RunAsync on the thread pool. Enqueue adds jobs under
 * the _queue lock and releases _jobsQueued once per job added. RunAsync waits on that semaphore,
 * takes the oldest job as _running, and runs ProcessAsync inside a log transaction. ProcessAsync
 * fills a fresh model from CollectMetricsAsync and CheckConnectivityAsync and then posts it. The
 * _queue lock guards _queue, _running and _disposed together, while _lastCheckStates has its own
 * lock because LocalConnectivityCheck reaches it outside the job loop. Dispose cancels _stop,
 * which ends the loop through the linked token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentHub.ApiClient.Models;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Logging;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.ConnectivityCheck.Contracts;
using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    /// <summary>
    /// Collects the health data that a request asks for and posts it to AgentHub, one queued job at a time: metrics
    /// (this machine's, from the privileged service, and the registered providers') with the running processes, the
    /// connectivity checks, or both. A connectivity check that changes between healthy and failed is written to the
    /// event log.
    /// </summary>
    public sealed class HealthDataService : IHealthDataService
    {
        private readonly ILogContext _logContext;
        private readonly IServiceClientFactory _serviceClientFactory;
        private readonly IConnectivityCheckProvider _connectivityCheckProvider;
        private readonly IProviderMessaging _providerMessaging;
        private readonly IAgentWatchDogSettings _settings;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IEventLogger _eventLogger;
        private readonly IProviderConnectivityService _providerConnectivityService;
        private readonly IAgentHubClient _agentHubClient;
        /// <summary>
        /// Also serves as the lock for _running and _disposed, so CanEnqueue sees the waiting jobs
        /// and the running job in one consistent state.
        /// </summary>
        private readonly List<HealthDataRequestJob> _queue = new List<HealthDataRequestJob>();
        /// <summary>
        /// Counts releases, not jobs. After Dispose clears the queue, leftover counts make RunAsync
        /// find an empty queue, and it loops again.
        /// </summary>
        private readonly SemaphoreSlim _jobsQueued = new SemaphoreSlim(0);
        /// <summary>
        /// Last known success of each check, keyed "provider|name" and compared without regard to
        /// case.
        /// </summary>
        private readonly Dictionary<string, bool> _lastCheckStates = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        /// <summary>
        /// The job ProcessAsync is working on, or null. CanEnqueue includes it, so a duplicate of
        /// the running job is refused too.
        /// </summary>
        private HealthDataRequestJob _running;
        private bool _disposed;

        /// <summary>
        /// Only logContext and settings are required. Of the other services, the privileged client,
        /// provider messaging, event logger, provider connectivity service and AgentHub client are
        /// each checked for null before use.
        /// </summary>
        private HealthDataService(ILogContext logContext, IServiceClientFactory serviceClientFactory, IConnectivityCheckProvider connectivityCheckProvider,
            IProviderMessaging providerMessaging, IAgentWatchDogSettings settings, IPrivilegedCmdClient privilegedCmdClient, IEventLogger eventLogger,
            IProviderConnectivityService providerConnectivityService, IAgentHubClient agentHubClient)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _serviceClientFactory = serviceClientFactory;
            _connectivityCheckProvider = connectivityCheckProvider;
            _providerMessaging = providerMessaging;
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _privilegedCmdClient = privilegedCmdClient;
            _eventLogger = eventLogger;
            _providerConnectivityService = providerConnectivityService;
            _agentHubClient = agentHubClient;
        }

        /// <summary>
        /// Creates the service and starts its job loop, which runs until the token is cancelled or the service is
        /// disposed. Without an AgentHub client, each job posts through a new client from the factory.
        /// </summary>
        public static IHealthDataService GetService(ILogContext logContext, IServiceClientFactory serviceClientFactory, IConnectivityCheckProvider connectivityCheckProvider,
            IProviderMessaging providerMessaging, IAgentWatchDogSettings settings, IPrivilegedCmdClient privilegedCmdClient, IEventLogger eventLogger,
            IProviderConnectivityService providerConnectivityService, IAgentHubClient agentHubClient, CancellationToken cancellation)
        {
            var service = new HealthDataService(logContext, serviceClientFactory, connectivityCheckProvider, providerMessaging, settings,
                privilegedCmdClient, eventLogger, providerConnectivityService, agentHubClient);
            // Cancelling either the caller's token or _stop through Dispose cancels this linked
            // token and so ends the loop.
            var token = CancellationTokenSource.CreateLinkedTokenSource(cancellation, service._stop.Token).Token;
            // The loop is not awaited, so GetService returns as soon as the loop has been
            // scheduled.
            Task.Run(() => service.RunAsync(token));
            return service;
        }

        /// <summary>
        /// False when the same work (job type and health data type) is already waiting or running.
        /// </summary>
        public bool CanEnqueue(HealthDataRequestJob job)
        {
            if (job == null)
            {
                return false;
            }

            lock (_queue)
            {
                // A waiting Connectivity job refuses another Connectivity job with the same
                // JobType, but still admits a Metrics job. Once disposed, every job is refused.
                return !_disposed && !_queue.Concat(new[] { _running }).Any(j => j != null && j.JobType == job.JobType && j.HealthModel == job.HealthModel);
            }
        }

        public bool Enqueue(HealthDataRequestJob job)
        {
            lock (_queue)
            {
                // CanEnqueue takes the same lock again; Monitor locks are re-entrant, so the check
                // and the Add happen as one step.
                if (!CanEnqueue(job))
                {
                    return false;
                }

                _queue.Add(job);
            }

            // Released outside the lock, exactly once for each job added to the queue.
            _jobsQueued.Release();
            return true;
        }

        /// <summary>
        /// The connectivity part of the health data, collected now and not posted.
        /// </summary>
        public async Task<ConnectorHealthDataModel> LocalConnectivityCheck(CancellationToken cancellationToken)
        {
            // Runs on the caller's thread, outside the queue, so it can overlap a running job.
            // Both paths reach ReportStateChanges, whose dictionary has its own lock.
            var model = NewModel(HealthDataTypeModel.Connectivity);
            model.ConnectivityCheckResults = await CheckConnectivityAsync().ConfigureAwait(false);
            return model;
        }

        /// <summary>
        /// Repeated calls do nothing. Waiting jobs are dropped, while a running job continues until
        /// it next observes the cancelled token.
        /// </summary>
        public void Dispose()
        {
            lock (_queue)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _queue.Clear();
            }

            _stop.Cancel();
        }

        private async Task RunAsync(CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    // Throws OperationCanceledException once the linked token is cancelled, which
                    // the filtered catch turns into the end of the loop.
                    await _jobsQueued.WaitAsync(cancellation).ConfigureAwait(false);
                    lock (_queue)
                    {
                        // The queue can be empty here when Dispose cleared it after a release. The
                        // continue still runs the finally block, which resets _running.
                        _running = _queue.FirstOrDefault();
                        if (_running == null)
                        {
                            continue;
                        }

                        _queue.RemoveAt(0);
                    }

                    // Log entries written while this job is processed fall under the request's
                    // transaction id.
                    using (_logContext.Transaction.Start(_running.TransactionId))
                    {
                        await ProcessAsync(_running, cancellation).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // _running is still set at this point, because the finally block that clears
                    // it runs after this catch.
                    _logContext.Log.Error("HealthDataService: the health data job {0} failed: {1}", _running?.RequestId, ex);
                }
                finally
                {
                    lock (_queue)
                    {
                        _running = null;
                    }
                }
            }
        }

        private async Task ProcessAsync(HealthDataRequestJob job, CancellationToken cancellation)
        {
            _logContext.Log.Information($"HealthDataService: collecting {job.HealthModel} health data for request {job.RequestId} ({job.JobType}, last {job.InLastMinutes} minutes).");
            var model = NewModel(job.HealthModel);
            // A job without a request id is posted with no RequestDetail.
            model.RequestDetail = string.IsNullOrEmpty(job.RequestId) ? null : new RequestDetail { RequestId = job.RequestId, Action = HealthDataAction.Triggered };

            // MetricsAndConnectivity passes both this test and the one below, so it collects
            // metrics, processes and connectivity in one model.
            if (job.HealthModel == HealthDataTypeModel.Metrics || job.HealthModel == HealthDataTypeModel.MetricsAndConnectivity)
            {
                model.MetricData = await CollectMetricsAsync(job.InLastMinutes, cancellation).ConfigureAwait(false);
                // With no provider connectivity service, ProcessData is an empty list rather than
                // null.
                model.ProcessData = _providerConnectivityService?.PopulateProcessData() ?? new List<ProcessDataModel>();
            }

            if (job.HealthModel == HealthDataTypeModel.Connectivity || job.HealthModel == HealthDataTypeModel.MetricsAndConnectivity)
            {
                model.ConnectivityCheckResults = await CheckConnectivityAsync().ConfigureAwait(false);
            }

            bool posted;
            // The shared client stays open between jobs, whereas a factory client is created per
            // job and disposed once the post returns.
            if (_agentHubClient != null)
            {
                posted = await _agentHubClient.PostHealthDataAsync(model, cancellation).ConfigureAwait(false);
            }
            else
            {
                using (var client = _serviceClientFactory.CreateAgentHubClient())
                {
                    posted = await client.PostHealthDataAsync(model, cancellation).ConfigureAwait(false);
                }
            }

            // A failed post, where posted is false, is only logged; the job is not queued again.
            _logContext.Log.Information($"HealthDataService: health data for request {job.RequestId} posted: {posted}.");
        }

        private ConnectorHealthDataModel NewModel(HealthDataTypeModel type)
        {
            // ConnectorInstalledDirectory is the root of the current directory without its
            // trailing backslash. For example, "C:\Agent" gives "C:\" and then "C:".
            return new ConnectorHealthDataModel
            {
                EdgeServerId = _settings.RegistrySettings.EdgeServerId,
                HealthDataType = type,
                IsConnected = true,
                ConnectorMachineTime = DateTime.UtcNow,
                ConnectorMachineUTCTimeDiff = 0,
                ConnectorInstalledDirectory = Path.GetPathRoot(Environment.CurrentDirectory).TrimEnd('\\'),
                Fqdn = _settings.Fqdn
            };
        }

        /// <summary>
        /// This machine's counters and agent processes over the interval, then the metrics each registered provider
        /// reports. A source that fails adds nothing.
        /// </summary>
        private async Task<IList<MetricDataModel>> CollectMetricsAsync(int inLastMinutes, CancellationToken cancellation)
        {
            var metrics = new List<MetricDataModel>();
            try
            {
                // A null process list in settings counts as an empty one, so the privileged call
                // still runs.
                var agentProcesses = (_settings.GetAgentProcessList ?? Enumerable.Empty<AgentProcessModel>())
                    .Select(a => new AgentProcess { Id = a.Id, Name = a.Name, ProcessName = a.ProcessName })
                    .ToList();
                // The interval is passed as a TimeSpan, so an InLastMinutes of 15 becomes
                // 00:15:00.
                var local = _privilegedCmdClient?.GetMetricsHealthData(TimeSpan.FromMinutes(inLastMinutes), agentProcesses);
                if (local != null && local.IsSuccess)
                {
                    // Metrics whose conversion returns null are left out.
                    metrics.AddRange(local.ResultObject.Select(m => m.ToAgentHubMetricDataModel()).Where(m => m != null));
                }
                else
                {
                    _logContext.Log.Warning("HealthDataService: no machine metrics: {0}", local?.ErrorMessage ?? "no privileged client");
                }
            }
            catch (Exception ex)
            {
                // An exception from the machine metrics step is logged as a warning, so the
                // provider metrics below are still collected.
                _logContext.Log.Warning("HealthDataService: no machine metrics: {0}", ex.Message);
            }

            if (_providerMessaging != null)
            {
                try
                {
                    var results = await new HealthDataHandler(_logContext, _providerMessaging, _settings)
                        .ExecuteAsync(AgentMessageType.HealthData, cancellation).ConfigureAwait(false);
                    metrics.AddRange(results.Select(r => new MetricDataModel
                    {
                        Alert = r.Alert,
                        ProviderName = r.Provider,
                        ProviderVersion = r.Version,
                        Identifier = r.Identifier,
                        LiveData = r.LiveData == null ? null : new LiveDataPointModel { TimeStamp = r.LiveData.TimeStamp, Value = r.LiveData.Value },
                        SampledAverageData = r.SampledAverageData == null ? null : new SampledAverageDataPointModel
                        {
                            StartTimeStamp = r.SampledAverageData.StartTimeStamp,
                            EndTimeStamp = r.SampledAverageData.EndTimeStamp,
                            Value = r.SampledAverageData.Value
                        }
                    }));
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown and not logged, so that RunAsync can end the loop
                    // when its own token was cancelled.
                    throw;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Warning("HealthDataService: no provider metrics: {0}", ex.Message);
                }
            }

            return metrics;
        }

        private async Task<HealthDataConnectivityCheckResultsModel> CheckConnectivityAsync()
        {
            // This call does not check for a null provider, so a connectivity check provider is
            // needed for Connectivity and MetricsAndConnectivity jobs, and for
            // LocalConnectivityCheck.
            var results = await _connectivityCheckProvider.Check(new CreateConnectivityCheckModel { CallerType = CallerType.Auto.ToString() }).ConfigureAwait(false);
            // State changes are written to the event log before the results are mapped, including
            // for LocalConnectivityCheck, whose model is never posted.
            ReportStateChanges(results);
            return new HealthDataConnectivityCheckResultsModel
            {
                Results = results.Select(r => new HealthDataConnectivityCheckResultModel
                {
                    ProviderName = r.Provider,
                    ProviderVersion = r.Version,
                    Version = r.Version,
                    Name = r.Name,
                    Description = r.Description,
                    TargetUri = r.Target,
                    Label = r.Label,
                    IsSuccess = r.IsSuccess,
                    Severity = r.Severity == Severity.Warning ? ConnectivityCheckSeverity.Warning : ConnectivityCheckSeverity.Critical,
                    Content = r.Content?.Select(c => new HealthDataConnectivityCheckContent { LanguageTag = c.LanguageTag, Message = c.Message }).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Writes each named check's state to the event log, marking the ones that changed since the last run; the first
        /// run of a check counts as a change only when it fails.
        /// </summary>
        private void ReportStateChanges(IEnumerable<ConnectivityCheck.Contracts.Models.ConnectivityCheckResultModel> results)
        {
            // Without an event logger nothing is recorded, so _lastCheckStates stays empty.
            if (_eventLogger == null)
            {
                return;
            }

            // Checks without a name are neither tracked nor logged.
            foreach (var result in results.Where(r => !string.IsNullOrEmpty(r.Name)))
            {
                var key = result.Provider + "|" + result.Name;
                bool stateChange;
                lock (_lastCheckStates)
                {
                    // If a check has no entry yet, success counts as no change and failure counts
                    // as a change. After that, only a flip counts as a change. For example, the
                    // sequence true, true, false, false gives false, false, true, false.
                    stateChange = _lastCheckStates.TryGetValue(key, out var wasSuccess) ? wasSuccess != result.IsSuccess : !result.IsSuccess;
                    _lastCheckStates[key] = result.IsSuccess;
                }

                if (result.IsSuccess)
                {
                    _eventLogger.ConnectivityCheckHealthy(result.Name, result.Provider, stateChange);
                }
                else
                {
                    _eventLogger.ConnectivityCheckFailure(result.Name, result.Provider, stateChange);
                }
            }
        }
    }
}

/*
 * Checks messaging connectivity by waiting until a messaging address is configured, then asking
 * the agent hub for this machine's edge server record. A status equal to Connected, in any letter
 * case, counts as success. ExecuteAsync drives the flow and calls GetEdgeServerModel once per
 * attempt, retrying a missing or non-connected record with backoff delays. Any exception ends the
 * check at once with a failure result that carries the exception, with no further attempts; this
 * includes cancellation of a delay and a hub call error rethrown by GetEdgeServerModel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.AgentWatchDog.ServiceBus
{
    internal class MessagingConnectivityCheck : IConnectivityCheck
    {
        private readonly IAgentWatchDogSettings _settings;
        private readonly IServiceClientFactory _serviceClientFactory;
        private readonly ILogContext _logContext;

        private const string MessagingConnectivityCheckLabel = "Messaging Connectivity Check";

        public MessagingConnectivityCheck(IAgentWatchDogSettings settings, IServiceClientFactory serviceClientFactory, ILogContext logContext)
        {
            _settings = settings;
            _serviceClientFactory = serviceClientFactory;
            _logContext = logContext;
        }

        public async Task<ConnectivityCheckResult> ExecuteAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Polls every 10 seconds with no upper limit. Only cancellation, which surfaces as
                // an exception from Task.Delay, leaves this loop without an address.
                while (string.IsNullOrWhiteSpace(_settings.MessagingAddress))
                {
                    _logContext.Log.Information("MessagingConnectivityCheck : Waiting for messaging to be connected.");
                    await Task.Delay(TimeSpan.FromSeconds(10), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }

                var exponentialDelay = new ExponentialBackoffDelay(TimeSpan.FromSeconds(2.0), TimeSpan.FromMinutes(5.0));
                var attempt = 1;
                // The post-increment condition gives four checks. attempt takes 1, 2, 3 and 4, and
                // the test 4 <= 3 fails only after the fourth check and its delay, so a delay
                // follows even the last miss.
                do
                {
                    _logContext.Log.Information("MessagingConnectivityCheck : Starting a new messaging connection check.");
                    EdgeServerModel edgeServerModel = await GetEdgeServerModel(cancellationToken).ConfigureAwait(false);
                    // A null record counts as not connected and is retried.
                    if (edgeServerModel != null && edgeServerModel.Status.Equals(ConnectionStatus.Connected.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return ConnectivityCheckResult.Success(_settings.MessagingAddress, MessagingConnectivityCheckLabel, MessagingConnectivityCheckLabel);
                    }

                    await Task.Delay(exponentialDelay.GetDelay(attempt), cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                } while (attempt++ <= 3);

                return ConnectivityCheckResult.Failure(_settings.MessagingAddress, "Messaging Connectivity Check", "Messaging Connectivity Check", new ExpectationFailureCause("Disconnected Relay"));
            }
            catch (Exception ex)
            {
                _logContext.Log.Information("MessagingConnectivityCheck : Waiting for messaging to be connected.");
                // MessagingAddress can still be null here if cancellation hit the wait loop, so
                // null is replaced with an empty string.
                return ConnectivityCheckResult.Failure(_settings.MessagingAddress ?? string.Empty, "Messaging Connectivity Check", "Messaging Connectivity Check", new ExceptionFailureCause(ex));
            }
        }

        private async Task<EdgeServerModel> GetEdgeServerModel(CancellationToken cancellationToken)
        {
            try
            {
                // A new hub client is created and disposed for each lookup, so nothing is kept
                // between attempts.
                using (var client = _serviceClientFactory.CreateAgentHubClient())
                {
                    return await client.GetEdgeServerAsync(_settings.RegistrySettings.EdgeServerId, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (HttpResponseException ex)
            {
                _logContext.Log.Error("Get EdgeServer " + _settings.RegistrySettings.EdgeServerId + " failed for edgeServer : " + ex.Response.ReasonPhrase);
                // Both handlers only log and rethrow, leaving ExecuteAsync's catch to turn the
                // error into a failure result.
                throw;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Get EdgeServer " + _settings.RegistrySettings.EdgeServerId + " unexpected failed for edgeServer : " + ex.Message);
                throw;
            }
        }
    }
}

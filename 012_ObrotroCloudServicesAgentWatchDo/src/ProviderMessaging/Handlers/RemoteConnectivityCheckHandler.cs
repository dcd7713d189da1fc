/*
 * Turns one service's JSON connectivity-check reply into ConnectivityCheckResult values for the
 * HandlerBase aggregation, logging how long the reply took and each failed target.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers
{
    /// <summary>
    /// Aggregates the connectivity check results from the services.
    /// </summary>
    internal sealed class RemoteConnectivityCheckHandler : HandlerBase<ConnectivityCheckResult>
    {
        public RemoteConnectivityCheckHandler(ILogContext logContext, IProviderMessaging providerMessaging, IAgentWatchDogSettings settings) : base(logContext, providerMessaging, settings)
        {
        }
        /// <inheritdoc />
        protected override IEnumerable<ConnectivityCheckResult> ProcessResult(string payLoad, TimeSpan timeTaken)
        {
            try
            {
                // Deserialization errors are caught below, logged with the raw payload and
                // rethrown, so the failure reaches the base class.
                var result = JsonConvert.DeserializeObject<ConnectivityCheckResultMessage>(payLoad);

                // A reply without a Results list yields null rather than an empty sequence.
                if (result.Results == null)
                {
                    LogContext.Log.Information("No Connectivity checks received from service " + result.ServiceName);
                    return null;
                }
                // The elapsed time is rounded to whole milliseconds, so 1234.6 ms is logged as
                // 1235.
                LogContext.Log.Information($"Received Connectivity Checks Results from {result.ServiceName} in {Convert.ToInt32(timeTaken.TotalMilliseconds)} ms");

                // Only failed checks are logged one by one; successful targets are not listed.
                foreach (var r in result.Results.Where(m=>!m.IsSuccess))
                {
                   LogContext.Log.Information($"Connectivity Check Result from {result.ServiceName} for uri {r.Target} : {(r.IsSuccess? GaEventState.Success : GaEventState.Failed)}");
                }

                // Each entry maps to Success or Failure with the same provider, version, name,
                // target, label and description. Failures also carry an ExpectationFailureCause
                // built from the check's description.
                List<ConnectivityCheckResult> aggregatedResult = result.Results?.Select(model => model.IsSuccess
                        ? ConnectivityCheckResult.Success(model.Provider, model.Version, model.Name, model.Target, model.Label, model.Description)
                        : ConnectivityCheckResult.Failure(model.Provider, model.Version, model.Name, model.Target, model.Label, model.Description, new ExpectationFailureCause(model.Description)))
                    .ToList();
                return aggregatedResult;
            }
            catch (Exception ex)
            {
                 LogContext.Log.Error("Error deserializing the result from the agent: Input payload : " + payLoad + ", Exception " + ex.Message);
                // Rethrown after logging, so the caller can handle the broken reply.
                throw;
            }
        }
    }
}

/*
 * Decodes each provider's JSON health reply into result models for HandlerBase. Every result is
 * stamped with the reporting provider's service name. One log line lists the provider, its
 * identifiers and the reply time.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obrotro.CloudServices.AgentWatchDog.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers
{
    internal sealed class HealthDataHandler : HandlerBase<HealthDataResultModel>
    {
        public HealthDataHandler(ILogContext logContext, IProviderMessaging providerMessaging, IAgentWatchDogSettings settings)
            : base(logContext, providerMessaging, settings)
        {

        }

        protected override IEnumerable<HealthDataResultModel> ProcessResult(string payLoad, TimeSpan timeTaken)
        {
            try
            {
                var healthData = JsonConvert.DeserializeObject<HealthDataResultMessage>(payLoad);
                // Returning null makes the base query drop this provider instead of adding an
                // empty list.
                if (healthData.Results == null)
                {
                    LogContext.Log.Information("No Health data received from provider " + healthData.ServiceName);
                    return null;
                }
                StringBuilder builder = new StringBuilder();
                foreach (var result in healthData.Results)
                {
                    result.Provider = healthData.ServiceName;
                    builder.Append(" provider [" + healthData.ServiceName + "] Identifier [" + result.Identifier + "] ");
                }
                // Milliseconds are rounded by Convert.ToInt32, so 1234.6 ms logs as 1235.
                LogContext.Log.Information($"Health data received from provider {healthData.ServiceName} in {Convert.ToInt32(timeTaken.TotalMilliseconds)} ms. Services Info: {builder.ToString()}");
                return healthData.Results;
            }
            catch (Exception e)
            {
                // The raw payload is logged before rethrowing; because the base query is deferred,
                // the exception reaches whoever enumerates the results.
                LogContext.Log.Error("Error deserializing the result from the provider: Input payload : " + payLoad + ", Exception " + e.Message);
                throw;
            }
        }
    }
}

/*
 * Answers a health-data request by running the local connectivity check and wrapping its outcome,
 * or its failure message, in an ErrorOr result instead of throwing.
 */
using System;
using System.Threading;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentWatchDog.Wcf;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    [ErrorHandlingBehavior]
    public sealed class ConnectorHealthDataProvider : IConnectorHealthDataProvider
    {
        private readonly IHealthDataService _healthDataService;

        public ConnectorHealthDataProvider(IHealthDataService healthDataService)
        {
            _healthDataService = healthDataService;
        }

        public ErrorOr<ConnectorHealthDataModel> HealthData()
        {
            var result = new ErrorOr<ConnectorHealthDataModel>();
            try
            {
                // Blocks on the task with no cancellation. Because .Result wraps failures in
                // AggregateException, the inner exception's message is preferred below.
                result.Value = _healthDataService.LocalConnectivityCheck(CancellationToken.None).Result;
            }
            catch (Exception e)
            {
                result.Error = e.InnerException?.Message ?? e.Message;
            }

            return result;
        }
    }
}

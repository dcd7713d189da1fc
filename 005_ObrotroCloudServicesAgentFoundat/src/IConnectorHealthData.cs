/*
 * Supplies connector health data wrapped in ErrorOr, which holds either the model or an error;
 * implementations are disposable.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public interface IConnectorHealthData: IDisposable
    {
        ErrorOr<ConnectorHealthDataModel> HealthData();
    }
}

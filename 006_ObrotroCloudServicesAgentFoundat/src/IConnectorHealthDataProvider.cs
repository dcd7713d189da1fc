/*
 * WCF contract returning connector health data in ErrorOr; callers check HasError, true when Error
 * is non-empty.
 */
using System.ServiceModel;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    [ServiceContract]
    public interface IConnectorHealthDataProvider
    {
        [OperationContract]
        ErrorOr<ConnectorHealthDataModel> HealthData();
    }
}

/*
 * Wraps the list of connectivity check results under Results.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System.Collections.Generic;

public sealed class HealthDataConnectivityCheckResultsModel
{
    public IList<HealthDataConnectivityCheckResultModel> Results { get; set; }
}

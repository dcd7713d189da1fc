/*
 * Gathers provider connectivity for health data. PopulateProcessData collects process data whose
 * type matches what GetProviderConnectivity accepts, along with an optional agent process list;
 * both of those parameters default to null. GetConnectivityDataResultsAsync returns the individual
 * check results asynchronously. The privileged and recovery command clients are settable.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public interface IProviderConnectivityService
    {
        IPrivilegedCmdClient PrivilegedCmdClient { get; set; }
        IRecoveryCmdClient RecoveryCmdClient { get; set; }
        HealthDataConnectivityCheckResultsModel GetProviderConnectivity(IList<AgentProcessModel> agentProcessList = null,
            IList<ProcessDataModel> processDataModel = null);
        IList<ProcessDataModel> PopulateProcessData();

        Task<IList<HealthDataConnectivityCheckResultModel>>
            GetConnectivityDataResultsAsync(CancellationToken cancellationToken);
    }
}

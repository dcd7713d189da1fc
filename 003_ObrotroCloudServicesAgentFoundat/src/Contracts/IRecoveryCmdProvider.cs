/*
 * WCF contract for the recovery service: a timed restart, and an asynchronous service-host
 * recreation whose result comes back when its task completes.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    [ServiceContract]
    public interface IRecoveryCmdProvider
    {
        [OperationContract]
        int RestartCommand(string message, int secondsBeforeRestart);

        [OperationContract]
        Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath);
    }
}

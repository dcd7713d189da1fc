using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    /// <summary>
    /// Represents provider to observe recovery channel.
    /// </summary>
    [ServiceContract]
    public interface IRecoveryChannelProvider
    {
        /// <summary>
        /// Recreates the service host in case of communication issue.
        /// </summary>
        /// <param name="servicePath">The service path.</param>
        /// <returns></returns>
        [OperationContract]
        Task<RecreateServiceHostResult> RecreateServiceHost(string servicePath);
    }
}

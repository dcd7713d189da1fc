using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    /// <summary>
    /// Both operations return tasks, so the client proxy can await the service calls.
    /// </summary>
    [ServiceContract]
    public interface IConnectivityCheckProvider
    {
        /// <summary>
        /// Do connectivity check
        /// </summary>
        [OperationContract]
        Task<List<ConnectivityCheckResultModel>> Check(CreateConnectivityCheckModel model);

        /// <summary>
        /// Check is any conn providers ready to perform checks
        /// </summary>
        /// <returns>true if any provider is ready to run the checks else false </returns>
        [OperationContract]
        Task<bool> AreProvidersReady();
    }
}

using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    /// <summary>
    /// Client side of the watchdog's connectivity check service.
    /// </summary>
    public interface IConnectivityCheckClient
    {
        /// <summary>
        /// Runs every connectivity check in the service and returns its results.
        /// </summary>
        Task<List<ConnectivityCheckResultModel>> Check(CreateConnectivityCheckModel model);

        /// <summary>
        /// True when the service has the providers it needs to run the checks.
        /// </summary>
        Task<bool> AreProvidersReady();
    }
}

/*
 * A single asynchronous check whose outcome comes back as a ConnectivityCheckResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    public interface IConnectivityCheck
    {
        Task<ConnectivityCheckResult> ExecuteAsync(CancellationToken cancellationToken);
    }
}

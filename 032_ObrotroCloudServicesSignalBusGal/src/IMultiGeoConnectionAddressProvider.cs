/*
 * Returns a ConnectUrl2Response rather than a plain address string, asynchronously and
 * cancellably.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface IMultiGeoConnectionAddressProvider
    {
        Task<ConnectUrl2Response> GetConnectionAddressAsync(CancellationToken cancellationToken);
    }
}

/*
 * Supplies the address to connect to as a string, asynchronously and cancellably.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface IConnectionAddressProvider
    {
        Task<string> GetConnectionAddressAsync(CancellationToken cancellationToken);
    }
}

/*
 * Hands out one Redis connection once it is established, and forwards that connection's failure
 * and restore events.
 */
using System.Threading;
using System.Threading.Tasks;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis
{
    public interface IRedisConnectionManager
    {
        Task<IConnectionMultiplexer> GetConnectionAsync(CancellationToken cancellationToken);

        event ConnectionEventHandler ConnectionFailed;

        event ConnectionEventHandler ConnectionRestored;
    }
}

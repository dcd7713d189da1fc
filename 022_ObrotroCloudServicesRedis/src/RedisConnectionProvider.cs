using System.Threading.Tasks;
using JetBrains.Annotations;
using StackExchange.Redis;

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    /// Wraps ConnectionMultiplexer.ConnectAsync so the connection manager can be given another
    /// implementation.
    /// </summary>
    internal interface IRedisConnectionProvider
    {
        Task<IConnectionMultiplexer> ConnectAsync([NotNull] ConfigurationOptions options);
    }
    
    // don't want to make it public so that we can tinker with connection establishment logic as necessary using redis client
    internal sealed class RedisConnectionProvider : IRedisConnectionProvider
    {
        /// <summary>
        /// Exceptions pass through to the retry loop, which logs them and tries again.
        /// </summary>
        public async Task<IConnectionMultiplexer> ConnectAsync(ConfigurationOptions options)
        {
            var connection = await ConnectionMultiplexer
                .ConnectAsync(options)
                .ConfigureAwait(false);

            return connection;
        }
    }
}

using System;

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    ///     This interface represent a collection of overall configurations for redis cache.
    /// </summary>
    public interface IRedisConfiguration
    {
        /// <summary>
        ///     Gets the redis database.
        ///     Redis database this client will use. Default database is 0. 
        /// </summary>
        /// <value>The redis database.</value>
        int Database { get; }

        /// <summary>
        ///     Gets the endpoint of redis service.
        ///     Redis service should at least have tls enabled to be use by this client.
        /// </summary>
        /// <value>The endpoint of redis service.</value>
        string Endpoint { get; }

        /// <summary>
        ///     Gets the password of redis service.
        ///     This password must be specified in the same restricted environment for the app/service to be deployed.
        ///     Especially in cloud based service, secrets must not be checked in or saved in a log file.
        /// </summary>
        /// <value>The password of redis service.</value>
        string Password { get; }

        /// <summary>
        ///     Gets the default expiration.
        ///     Per key expiration can be set by calling methods provided in <see cref="RedisClient" /> class.
        /// </summary>
        /// <value>The default expiration.</value>
        TimeSpan DefaultExpiration { get; }

        /// <summary>
        ///     Gets the connect interval.
        /// </summary>
        /// <value>The connect interval.</value>
        TimeSpan ConnectInterval { get; }

        /// <summary>
        ///     Gets the async timeout for Redis connection.
        /// </summary>
        /// <value>The async timeout.</value>
        TimeSpan AsyncTimeout { get; }

        /// <summary>
        ///     Gets the sync timeout for Redis connection.
        /// </summary>
        /// <value>The sync timeout.</value>
        TimeSpan SyncTimeout { get; }

        /// <summary>
        ///     Gets the connect timeout for Redis connection.
        /// </summary>
        /// <value>The connect timeout.</value>
        TimeSpan ConnectTimeout { get; }
    }
}

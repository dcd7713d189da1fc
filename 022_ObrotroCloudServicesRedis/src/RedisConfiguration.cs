/*
 * Builds the settings a Redis connection needs, reading each one from the service configuration
 * and falling back to a fixed default when the entry is missing or does not parse. The values are
 * resolved once, in the constructor, so later changes to the service configuration are not seen.
 * The constructors differ only in where the database, endpoint and password come from. Expiration,
 * connect interval and the three timeouts are read the same way by all three constructors.
 */
using System;
using Obrotro.CloudServices.ServiceRuntime.Configuration;

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    ///     This is a class of overall configurations for redis client, read from the service configuration.
    ///     If parameter doesn't exist in configuration, default parameter is taken.
    /// </summary>
    public class RedisConfiguration : IRedisConfiguration
    {
        /// <summary>
        /// Fallbacks used when the matching configuration entry is absent or not a valid TimeSpan;
        /// being static readonly, they can be read but not reassigned.
        /// </summary>
        public static readonly TimeSpan DefaultExpirationTtl = TimeSpan.FromMinutes(15);
        // TLS connection parameters
        public static readonly TimeSpan DefaultConnectionInterval = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan DefaultConnectionTimeout = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan DefaultAsyncTimeout = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan DefaultSyncTimeout = TimeSpan.FromSeconds(1);

        public RedisConfiguration() : this(false)
        {
        }

        public RedisConfiguration(bool sessionOnly)
        {
            // sessionOnly picks which configured database entry is read; either one falls back to
            // database 0 when the entry is missing or not an integer, so a value of "abc" yields
            // 0.
            Database = sessionOnly ? GetRedisSessionDatabaseWithDefault(0) : GetRedisDatabaseWithDefault(0);
            // Endpoint and password are taken as returned, with no default, so they can be null
            // here; the connection manager rejects a null for either.
            Endpoint = ServiceConfiguration.GetRedisEndpoint();
            Password = ServiceConfiguration.GetRedisPassword();
            DefaultExpiration = GetRedisDefaultExpirationWithDefault(DefaultExpirationTtl);
            ConnectInterval = GetRedisConnectIntervalWithDefault(DefaultConnectionInterval);
            ConnectTimeout = GetRedisConnectTimeoutWithDefault(DefaultConnectionTimeout);
            AsyncTimeout = GetRedisAsyncTimeoutWithDefault(DefaultAsyncTimeout);
            SyncTimeout = GetRedisSyncTimeoutWithDefault(DefaultSyncTimeout);
        }

        /// <summary>
        /// Endpoint and password come from the caller, while the database is still read from the
        /// service configuration, chosen by sessionOnly.
        /// </summary>
        public RedisConfiguration(string endpoint, string password, bool sessionOnly = false)
        {
            Database = sessionOnly ? GetRedisSessionDatabaseWithDefault(0) : GetRedisDatabaseWithDefault(0);
            Endpoint = endpoint;
            Password = password;
            DefaultExpiration = GetRedisDefaultExpirationWithDefault(DefaultExpirationTtl);
            ConnectInterval = GetRedisConnectIntervalWithDefault(DefaultConnectionInterval);
            ConnectTimeout = GetRedisConnectTimeoutWithDefault(DefaultConnectionTimeout);
            AsyncTimeout = GetRedisAsyncTimeoutWithDefault(DefaultAsyncTimeout);
            SyncTimeout = GetRedisSyncTimeoutWithDefault(DefaultSyncTimeout);
        }

        /// <summary>
        /// The given database is used as is, with no range check; only the expiration, interval and
        /// timeouts are still read from configuration.
        /// </summary>
        public RedisConfiguration(string endpoint, string password, int database)
        {
            Database = database;
            Endpoint = endpoint;
            Password = password;
            DefaultExpiration = GetRedisDefaultExpirationWithDefault(DefaultExpirationTtl);
            ConnectInterval = GetRedisConnectIntervalWithDefault(DefaultConnectionInterval);
            ConnectTimeout = GetRedisConnectTimeoutWithDefault(DefaultConnectionTimeout);
            AsyncTimeout = GetRedisAsyncTimeoutWithDefault(DefaultAsyncTimeout);
            SyncTimeout = GetRedisSyncTimeoutWithDefault(DefaultSyncTimeout);
        }
        public int Database { get; }
        public string Endpoint { get; }
        public string Password { get; }
        public TimeSpan DefaultExpiration { get; }
        public TimeSpan ConnectInterval { get; }
        public TimeSpan ConnectTimeout { get; }
        public TimeSpan AsyncTimeout { get; }
        public TimeSpan SyncTimeout { get; }

        [Obsolete("This property is deprecated and is no longer supported.")]
        public bool PreserveAsyncOrder => false;

        private static int GetRedisDatabaseWithDefault(int defaultValue)
        {
            // int.TryParse with the integer style allows surrounding white space, so " 3 " gives
            // 3, while "3.0", an empty value or null falls back to defaultValue.
            return int.TryParse(ServiceConfiguration.GetRedisDatabase(), out var mainDb) ? mainDb : defaultValue;
        }

        private static int GetRedisSessionDatabaseWithDefault(int defaultValue)
        {
            return int.TryParse(ServiceConfiguration.GetRedisSessionDatabase(), out var sessionDb) ? sessionDb : defaultValue;
        }

        // https://stackexchange.github.io/StackExchange.Redis/Timeouts.html
        private static TimeSpan GetRedisDefaultExpirationWithDefault(TimeSpan defaultValue)
        {
            // TimeSpan.TryParse reads forms such as "00:15:00" as fifteen minutes; a bare "15"
            // parses as 15 days, not minutes, and an unparsable or null value yields defaultValue.
            return TimeSpan.TryParse(ServiceConfiguration.GetRedisDefaultExpiration(), out var defaultExpiration) ? defaultExpiration : defaultValue;
        }

        // https://stackexchange.github.io/StackExchange.Redis/Configuration.html
        private static TimeSpan GetRedisConnectIntervalWithDefault(TimeSpan defaultValue)
        {
            return TimeSpan.TryParse(ServiceConfiguration.GetRedisConnectInterval(), out var connectInterval) ? connectInterval : defaultValue;          
        }

        private static TimeSpan GetRedisConnectTimeoutWithDefault(TimeSpan defaultValue)
        {
            // The connect timeout also bounds how long the connection manager waits for the first
            // connection before it throws.
            return TimeSpan.TryParse(ServiceConfiguration.GetRedisConnectTimeout(), out var connectionTimeout) ? connectionTimeout : defaultValue;
        }

        private static TimeSpan GetRedisAsyncTimeoutWithDefault(TimeSpan defaultValue)
        {
            // The manager turns these timeouts into whole milliseconds with an int cast, so any
            // fraction below one millisecond is dropped.
            return TimeSpan.TryParse(ServiceConfiguration.GetRedisAsyncTimeout(), out var asyncTimeout) ? asyncTimeout : defaultValue;
        }

        private static TimeSpan GetRedisSyncTimeoutWithDefault(TimeSpan defaultValue)
        {
            return TimeSpan.TryParse(ServiceConfiguration.GetRedisSyncTimeout(), out var syncTimeout) ? syncTimeout : defaultValue;           
        }
    }
}

namespace Obrotro.CloudServices.Redis
{
    /// <summary>
    /// Static entry points that build a RedisClient from configuration; each overload ends up at
    /// Create(IRedisConfiguration), so connection sharing is decided there and not here.
    /// </summary>
    public class RedisClientFactory
    {
        /// <summary>
        /// create default / session redis cache client SDK, return value can be casted to IDisposable but caller should not dispose this client
        /// </summary>
        /// <returns></returns>
        public static RedisClient Create()
        {
            // Reads every setting from service configuration for the main database, not the
            // session database.
            return Create(new RedisConfiguration());
        }

        /// <summary>
        /// create default / session redis cache client SDK, return value can be casted to IDisposable but caller should not dispose this client,
        /// and PreserveAsyncOrder field of client is determined by configuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static RedisClient Create(IRedisConfiguration configuration)
        {
            // The second argument is passed as null, so the client gets no logger from this
            // factory.
            return new RedisClient(configuration, (IRedisConnectionManager)null);
        }
                 
        /// <summary>
        /// create default / session rediscache client SDK. return value can be casted to IDisposable but caller should not dispose this client
        /// </summary>
        /// <param name="forSessionOnly"></param>
        /// <returns></returns>
        public static RedisClient Create(bool forSessionOnly)
        {
            // When forSessionOnly is true the database number comes from the session database
            // setting instead of the main one.
            return Create(new RedisConfiguration(forSessionOnly));
        }

        /// <summary>
        /// create default / session redis cache cleint SDK, return value can be casted to IDisposable but caller should not dispose this client.
        /// the PreserveAsyncOrder field of the client is set accordingly to the value of preserveAsyncOrder.
        /// </summary>
        /// <param name="forSessionOnly"></param>
        /// <param name="preserveAsyncOrder"></param>
        /// <returns></returns>
        [System.Obsolete("Use overload without preserveAsyncOrder.")]
        public static RedisClient Create(bool forSessionOnly, bool preserveAsyncOrder)
        {
            // preserveAsyncOrder is ignored; the result is the same as Create(forSessionOnly).
            return Create(new RedisConfiguration(forSessionOnly));
        }
    }
}

namespace Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache
{
    /// <summary>
    /// Defines a cache whose items update themselves.
    /// </summary>
    /// <typeparam name="TKey">Key type</typeparam>
    /// <typeparam name="TValue">Value type</typeparam>
    public interface IUpdatingCache<in TKey, TValue>
    {
        /// <summary>
        /// Adds an item to the cache.
        /// </summary>
        /// <param name="eventCacheItem">The item to add to the cache.</param>
        /// <returns>True if the item was added.  False if it could not be (e.g. because an item with the same key already exists)</returns>
        bool TryAdd(IUpdatingCacheItem<TKey, TValue> eventCacheItem);

        /// <summary>
        /// Gets a value from the cache.
        /// </summary>
        /// <param name="key">The key of the value to obtain.</param>
        /// <param name="value">The obtained value, or the default value if no such item exists in the cache.</param>
        /// <returns>True if the requested item was found, false otherwise.</returns>
        bool TryGetValue(TKey key, out TValue value);
    }

    /// <summary>
    /// Holds timing options shared by every item in a cache.
    /// </summary>
    public struct UpdatingCacheSettings
    {
        /// <summary>
        /// The minimum number of seconds that the cache will wait between polling to see if the cache items are still valid.
        /// </summary>
        public double MinimumPollSeconds;
    }
}

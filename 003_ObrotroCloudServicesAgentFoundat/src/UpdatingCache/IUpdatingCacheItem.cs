using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache
{
    /// <summary>
    /// Defines a cache items that will update itself asynchronously.
    /// </summary>
    /// <typeparam name="TKey">The key type for this cache item</typeparam>
    /// <typeparam name="TValue">The value type for this cache item</typeparam>
    /// <remarks>Implementations should be thread safe.  The cache calls methods on this concurrently.</remarks>
    public interface IUpdatingCacheItem<out TKey, TValue>
    {
        /// <summary>
        /// Gets the key value for this cache item.
        /// </summary>
        /// <returns>The key value for this cache item.</returns>
        /// <remarks>The value returned by this property is assumed to be immutable.</remarks>
        TKey Key { get;  }

        /// <summary>
        /// Gets the current value for this cache item.
        /// </summary>
        /// <param name="cancellationToken">The token that will be canceled when the get cancels it.</param>
        /// <returns>A task that will complete when the value has been obtained.</returns>
        /// <remarks>
        ///  The returned value will be the most recent value obtained by the cache item.
        /// </remarks>
        Task<TValue> GetValue(CancellationToken cancellationToken);

        /// <summary>
        /// Sets the value for this cache item.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <remarks>
        /// Normally, methods of the cache item are provided through a delegate supplied to the cache when the item is constructed.
        /// But this method is provided for cases where, for some reason, the cache wants to ensure the item is current while
        /// not wanting to wait for the normal update mechanism for the item.
        /// </remarks>
        void SetValue(TValue value);

        /// <summary>
        /// Gets true if this cache item is known to be valid and false if it's known to be invalid.  If this is false the cache item should be updated and given a valid value.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Queries the cache item for any changes to the key value.  If the underlying system does not get notified of key changes then this can be a noop.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for timing out the operation.</param>
        /// <returns>A task that will completed when the cache item has performed its update.</returns>
        Task UpdateAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Delegates the cache uses to refresh and check an item; the current key and value are passed
    /// in.
    /// </summary>
    public struct UpdatingCacheItemSettings<TKey, TValue>
    {
        /// <summary>
        /// The bool in the result says whether an update happened; the second item is the new value
        /// to store.
        /// </summary>
        public Func<TKey, TValue, CancellationToken, Task<Tuple<bool, TValue>>> UpdateAsyncDelegate;
        /// <summary>
        /// Returns false when the current value should be replaced, which drives IsValid on the
        /// item.
        /// </summary>
        public Func<TKey, TValue, CancellationToken, Task<bool>> ValidateAsyncDelegate;
    }
}

/*
 * Holds one cached value and refreshes it through the delegates in UpdatingCacheItemSettings.
 * UpdateAsync first asks ValidateAsyncDelegate whether a currently valid value still holds. If the
 * value is invalid, it passes the current value to UpdateAsyncDelegate and stores the result only
 * when the tuple's first element is true. A lazy item skips updates until its first GetValue,
 * which clears the flag and runs one update.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache
{
    public class UpdatingCacheItem<TKey, TValue> : IUpdatingCacheItem<TKey, TValue>
    {
        private readonly UpdatingCacheItemSettings<TKey, TValue> _updatingCacheItemSettings;
        private TValue _value;
        public TKey Key { get; }
        /// <summary>
        /// While true, UpdateAsync only marks the item valid and fetches nothing.
        /// </summary>
        private bool IsLazy { get; set; }

        public async Task<TValue> GetValue(CancellationToken cancellationToken)
        {
            if(!IsLazy)
                return _value;

            // Cleared before the await because UpdateAsync would otherwise take its lazy early
            // return and skip the refresh.
            IsLazy = false;
            await UpdateAsync(cancellationToken);
            return _value;
        }

        public void SetValue(TValue value)
        {
            _value = value;
        }

        public bool IsValid { get; private set; }

        public UpdatingCacheItem(TKey key, TValue value, bool isLazy = false)
        {
            Key = key;
            SetValue(value);
            // Without settings there are no delegates, so the item is valid from the start and
            // UpdateAsync never changes its value.
            IsValid = true;
            IsLazy = isLazy;
            _updatingCacheItemSettings = new UpdatingCacheItemSettings<TKey, TValue>();
        }

        public UpdatingCacheItem(TKey key, TValue value, UpdatingCacheItemSettings<TKey, TValue> updatingCacheItemSettings, bool isLazy = false)
        {
            Key = key;
            SetValue(value);
            // Starting invalid makes the first UpdateAsync skip validation and go straight to the
            // update delegate.
            IsValid = false;
            IsLazy = isLazy;
            _updatingCacheItemSettings = updatingCacheItemSettings;
        }

        public async Task UpdateAsync(CancellationToken cancellationToken)
        {
            // With no update delegate there is nothing to refresh, so the item counts as valid.
            if (_updatingCacheItemSettings.UpdateAsyncDelegate == null || IsLazy)
            {
                IsValid = true;
                return;
            }

            if (IsValid)
            {
                try
                {
                    var cachedValue = await GetValue(cancellationToken);
                    // A missing validate delegate yields false, so an item with only an update
                    // delegate is refreshed on every pass.
                    IsValid = _updatingCacheItemSettings.ValidateAsyncDelegate != null && await _updatingCacheItemSettings.ValidateAsyncDelegate(Key, cachedValue, cancellationToken);
                }
                catch (Exception)
                {
                    IsValid = false;
                }
            }

            if (!IsValid)
            {
                try
                {
                    var cachedValue = await GetValue(cancellationToken);
                    var result = await _updatingCacheItemSettings.UpdateAsyncDelegate(Key, cachedValue, cancellationToken);
                    // A null result, or a false first element, leaves both the value and the
                    // invalid state unchanged. The next pass then calls the update delegate again.
                    if (result == null)
                        return;

                    if (!result.Item1)
                        return;

                    SetValue(result.Item2);
                    IsValid = true;
                }
                catch (Exception)
                {
                    // A failing update keeps the old value but leaves the item invalid, so it is
                    // retried on the next pass.
                    IsValid = false;
                }
            }

        }
    }
}

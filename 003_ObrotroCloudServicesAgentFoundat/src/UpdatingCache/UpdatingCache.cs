/*
 * Keeps items in a concurrent dictionary by key and refreshes them in a background loop that the
 * constructor starts. Each pass calls UpdateAsync on every item present at that moment. It waits
 * for those updates together with a delay of MinimumPollSeconds, so a pass lasts at least that
 * long. Cancelling the token ends the loop, and reads go through the item's own GetValue.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache
{
    public class UpdatingCache<TKey, TValue> : IUpdatingCache<TKey, TValue>
    {
        private readonly UpdatingCacheSettings _eventCacheSettings;
        private readonly ConcurrentDictionary<TKey, IUpdatingCacheItem<TKey, TValue>> _concurrentDictionary;
        private CancellationToken Cancellation { get; }
        public UpdatingCache(UpdatingCacheSettings eventCacheSettings, CancellationToken cancellation)
        {
            _eventCacheSettings = eventCacheSettings;
            _concurrentDictionary = new ConcurrentDictionary<TKey, IUpdatingCacheItem<TKey, TValue>>();
            Task.Run(() => { Start();}, 
                cancellation);
            Cancellation = cancellation;
        }

        public bool TryAdd(IUpdatingCacheItem<TKey, TValue> eventCacheItem)
        {
            // Null items and keys already present are rejected, so the first item added under a
            // key stays and is never replaced through this method.
            return eventCacheItem != null && _concurrentDictionary.TryAdd(eventCacheItem.Key, eventCacheItem);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            var result = _concurrentDictionary.TryGetValue(key, out var cacheItem);
            // Blocks on the item's GetValue; for a lazy item the first read runs its update on the
            // caller's thread before returning.
            value = result && cacheItem != null ? cacheItem.GetValue(Cancellation).Result : default(TValue);

            return result;
        }

        private void Start()
        {
            while (!Cancellation.IsCancellationRequested)
            {
                try
                {
                    var updateToEnumerate =
                        from updatingCacheItem in _concurrentDictionary.Values
                        select updatingCacheItem.UpdateAsync(Cancellation);

                    // The delay joins the same WhenAll, so a pass lasts as long as the longer of
                    // the two: with 30 seconds and updates taking 5, it lasts 30 seconds.
                    var delay = new[] { Task.Delay(TimeSpan.FromSeconds(_eventCacheSettings.MinimumPollSeconds), Cancellation) };
                    var updates = updateToEnumerate.Concat(delay);
                    Task.WhenAll(updates).Wait(Cancellation);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation surfaces here from the Wait or the delay, and ends the loop.
                    return;
                }
            }
        }

    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentWatchDog.Settings.Cache
{
    //
    // Summary:
    //     The Cache item.
    internal sealed class CacheItem
    {
        /// <summary>
        /// Expiry and retry times are fixed from one UtcNow reading at creation, so an item never
        /// refreshes itself and has to be replaced.
        /// </summary>
        private readonly DateTime _validUntil;
        private readonly DateTime _nextRetry;
        private readonly Func<object, bool> _validate;

        //
        // Summary:
        //     Initializes a new cache item.
        //
        // Parameters:
        //   key:
        //     Settings key
        //
        //   value:
        //     Settings value
        //
        //   expiration:
        //     Expiration time
        //
        //   retry:
        //     Retry time
        public CacheItem(AgentWatchDogSettingNames key, ValueRetrievalResult value, TimeSpan expiration, TimeSpan retry, Func<object, bool> validate)
        {
            ValueRetrievalResult = value;
            DateTime now = DateTime.UtcNow;
            _validUntil = now + expiration;
            _nextRetry = now + retry;
            _validate = validate;
            Key = key;
        }

        //
        // Summary:
        //     Gets the raw value returned when retrieving the setting.
        public ValueRetrievalResult ValueRetrievalResult { get; }

        //
        // Summary:
        //     Gets the valid settings name from the enum.
        public AgentWatchDogSettingNames Key { get; }

        //
        // Summary:
        //     Determines of value stored in the cache is valid
        //
        // Parameters:
        //   utcNow:
        //     Date time now
        //
        // Returns:
        //     bool.
        public bool IsValid(DateTime utcNow)
        {
            // A value must pass the consumer's validation and also be within its expiration to be
            // served from memory.
            return Validate() && !IsExpired(utcNow);
        }

        //
        // Summary:
        //     Determines if the cache has expired.
        //
        // Parameters:
        //   utcNow:
        //     Date time now
        //
        // Returns:
        //     bool.
        public bool IsExpired(DateTime utcNow)
        {
            return _validUntil < utcNow;
        }

        //
        // Summary:
        //     Determines if it is ok to retry to retrieve the value from the source again.
        //
        // Parameters:
        //   utcNow:
        //     Date time now
        //
        // Returns:
        //     bool.
        public bool CanRetry(DateTime utcNow)
        {
            // Only an invalid value can be retried, and only after its retry time has passed; a
            // valid value waits for expiry instead.
            return !Validate() && _nextRetry < utcNow;
        }

        //
        // Summary:
        //     Validate the cache based on a delegate provided by the consumer.
        //
        // Returns:
        //     bool.
        public bool Validate()
        {
            // The delegate gets the raw value, which may be null, for example after
            // ValueRetrievalResult.Error().
            return _validate.Invoke(ValueRetrievalResult.Value);
        }

        //
        // Summary:
        //     If the item has retrieved an override from somewhere that we want persist to cached
        //     settings in the registry.
        public bool Override()
        {
            // A ClearCache state makes PersistCache write this value even if it fails validation.
            return ValueRetrievalResult.State == ValueState.ClearCache;
        }
    }

    //
    // Summary:
    //     Class that retrieves and persists a value.
    public class PersistentCache
    {
        private readonly ILogContext _logContext;
        private readonly ConcurrentDictionary<AgentWatchDogSettingNames, CacheItem> _settingsCache = new ConcurrentDictionary<AgentWatchDogSettingNames, CacheItem>();
        /// <summary>
        /// Holds what was last written to secure settings; it is the fallback whenever a fresh
        /// value is invalid or retrieval fails.
        /// </summary>
        private readonly ConcurrentDictionary<AgentWatchDogSettingNames, object> _lastSettingsPersisted = new ConcurrentDictionary<AgentWatchDogSettingNames, object>();

        //
        // Summary:
        //     Initializes a new instance of the Obrotro.CloudServices.AgentWatchDog.Settings.Cache.PersistentCache
        //     class.
        //
        // Parameters:
        //   logContext:
        //     The log context.
        public PersistentCache(ILogContext logContext)
        {
            _logContext = logContext;
        }

        //
        // Summary:
        //     Retrieves a value either from a backing store or in memory.
        //
        // Parameters:
        //   key:
        //     Worker key
        //
        //   retrieve:
        //     Retrieve delegate.
        //
        //   validate:
        //     Validate a value retrieved.
        //
        //   expiration:
        //     Expiration time.
        //
        //   retry:
        //     Retry Time.
        //
        // Returns:
        //     Value?.
        internal object GetValue(AgentWatchDogSettingNames key, Func<CancellationToken, Task<ValueRetrievalResult>> retrieve, Func<object, bool> validate, TimeSpan expiration, TimeSpan retry)
        {
            try
            {
                DateTime now = DateTime.UtcNow;
                bool valueInCache = _settingsCache.TryGetValue(key, out var cacheItem);
                // Fast path: a cached item is returned only if it is both valid and not expired.
                if (valueInCache && cacheItem.IsValid(now))
                {
                    return cacheItem.ValueRetrievalResult.Value;
                }
                // An invalid item still inside its retry window falls through to the last
                // persisted value, so the source is not called again too soon.
                if (!valueInCache || cacheItem.CanRetry(now) || cacheItem.IsExpired(now))
                {
                    _logContext.Log.Warning($"Retrieving AgentWatchDog setting {key} reason : {GetCacheRetrievalReason(valueInCache, cacheItem, now)}");
                    // The retrieval delegate is run synchronously and without cancellation, so
                    // this call blocks the caller until it finishes.
                    ValueRetrievalResult value = retrieve.Invoke(CancellationToken.None).GetAwaiter().GetResult();
                    CacheItem result = new CacheItem(key, value, expiration, retry, validate);
                    _logContext.Log.Information($"AgentWatchDog setting {key} retrieved isValid = {result.IsValid(now)}");
                    // The new item replaces the old one even if it is invalid, which resets both
                    // the expiry and the retry timers.
                    _settingsCache.AddOrUpdate(key, result, (AgentWatchDogSettingNames k, CacheItem v) => result);
                    // An invalid result falls back to the last persisted value, which is null if
                    // nothing was ever persisted.
                    return result.Validate() ? result.ValueRetrievalResult.Value : TryGetLastValuePersisted(result.Key);
                }
                return TryGetLastValuePersisted(key);
            }
            catch (Exception ex)
            {
                // Any failure, including one inside the delegate, leaves the cache unchanged and
                // returns the persisted fallback.
                _logContext.Log.Error($"Exception thrown retrieving setting {key} exception = {ex}");
                return TryGetLastValuePersisted(key);
            }
        }

        //
        // Summary:
        //     Periodically persists the cache until cancelled.
        //
        // Parameters:
        //   cancellation:
        //     The cancellation.
        //
        // Returns:
        //     Task.
        public async Task RunAsync(ISecureSettings secureSettings, CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    // The cache is persisted once right away, then once a minute.
                    PersistCache(secureSettings);
                    await Task.Delay(TimeSpan.FromMinutes(1.0), cancellation).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (OperationCanceledException)
                {
                    // A cancellation not caused by this token is swallowed and the loop keeps
                    // going.
                    if (cancellation.IsCancellationRequested)
                    {
                        _logContext.Log.Information("AgentWatchDogSettings.RunAsync: Cancelled by cancellation token.");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("AgentWatchDogSettings.RunAsync error: " + ex.Message);
                }
            }
        }

        private object TryGetLastValuePersisted(AgentWatchDogSettingNames key)
        {
            return _lastSettingsPersisted.TryGetValue(key, out var value) ? value : null;
        }

        //
        // Summary:
        //     Persist the cache to the secure settings blob.
        public void PersistCache(ISecureSettings secureSettings)
        {
            try
            {
                Dictionary<AgentWatchDogSettingNames, object> settings = new Dictionary<AgentWatchDogSettingNames, object>();
                string registrySeserializedValue = secureSettings.SerializedSettings;
                // An empty blob starts from an empty map; malformed JSON throws and is caught
                // below, so nothing is written.
                Dictionary<string, object> registrySerializedSettings = (!string.IsNullOrEmpty(registrySeserializedValue)) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(registrySeserializedValue) : null;
                if (registrySerializedSettings != null)
                {
                    foreach (KeyValuePair<string, object> keyValuePair in registrySerializedSettings)
                    {
                        AgentWatchDogSettingNames enumKey;
                        // Stored names that no longer match an enum member are logged and dropped
                        // from the rewritten blob.
                        if (Enum.TryParse<AgentWatchDogSettingNames>(keyValuePair.Key, out enumKey))
                        {
                            settings[enumKey] = keyValuePair.Value;
                        }
                        else
                        {
                            _logContext.Log.Warning($"PersistCache warning: {keyValuePair.Key}:{keyValuePair.Value} can not be using for updating the dictionary because {keyValuePair.Key} does not exist in the AgentWatchDogSettingNames.");
                        }
                    }
                }
                foreach (CacheItem cacheItem in _settingsCache.Values)
                {
                    // In-memory values override stored ones only when they are valid or marked for
                    // override; otherwise the stored value is kept.
                    if (cacheItem.Validate() || cacheItem.Override())
                    {
                        settings[cacheItem.Key] = cacheItem.ValueRetrievalResult.Value;
                    }
                }
                foreach (KeyValuePair<AgentWatchDogSettingNames, object> registryItem in settings)
                {
                    // The fallback map is refreshed only from the merged set, so the fallbacks
                    // match exactly what is about to be written.
                    _lastSettingsPersisted.AddOrUpdate(registryItem.Key, registryItem.Value, (AgentWatchDogSettingNames k, object v) => registryItem.Value);
                }

                var serializedSettings = JsonConvert.SerializeObject(settings);
                secureSettings.SerializedSettings = serializedSettings;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PersistCache error: " + ex.Message);
            }
        }

        private static string GetCacheRetrievalReason(bool isValueInCache, CacheItem cacheItem, DateTime utcNow)
        {
            if (!isValueInCache)
            {
                return "value not in cache";
            }
            if (cacheItem == null)
            {
                return "unknown";
            }
            // This is evaluated only for logging; it calls the validation delegate again.
            return $"can retry = {cacheItem.CanRetry(utcNow)} is expired = {cacheItem.IsExpired(utcNow)} is valid = {cacheItem.Validate()}";
        }
    }
}

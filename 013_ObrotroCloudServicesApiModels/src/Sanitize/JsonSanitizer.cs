/*
 * Walks an object graph and runs ControlCharacterSanitizer.Remove over string values reached
 * through [Sanitize]-marked properties, changing objects in place. Sanitize handles a lone string,
 * hands any enumerable to SanitizeCollection, and otherwise reads per-type reflection data from
 * RetrieveCacheInfo. That data splits marked properties into strings, collections and nested
 * objects. Collections and nested objects lead back into Sanitize, so the two public methods call
 * each other down the graph.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public sealed class JsonSanitizer
    {
        /// <summary>
        /// Keyed by runtime type and filled lazily by RetrieveCacheInfo. It is never cleared, so a
        /// type is normally scanned only once per instance, and the concurrent dictionary lets
        /// several threads read it.
        /// </summary>
        private readonly ConcurrentDictionary<Type, CacheInfo> _cache = new ConcurrentDictionary<Type, CacheInfo>();

        public object Sanitize(object value)
        {
            if (value == null)
                return null;

            // The string check has to come before SanitizeCollection, because string implements
            // IEnumerable and would otherwise be walked char by char. Empty strings are returned
            // unchanged.
            if (value is string valueString)
            {
                if (!string.IsNullOrEmpty(valueString))
                    return ControlCharacterSanitizer.Remove(valueString);

                return value;
            }

            // Collections are handled element by element and get no cached info of their own. The
            // same collection instance is returned.
            if (SanitizeCollection(value))
                return value;

            var info = RetrieveCacheInfo(value.GetType());

            // Types with no marked properties come back untouched, so an unmarked model costs only
            // a cache lookup.
            if (!info.ContainsSanitizeAttributes)
                return value;

            foreach (var item in info.CollectionProperties)
                SanitizeCollection(item.GetValue(value));

            // Nested objects are cleaned in place, so the return value is ignored. A null property
            // value stops at the first check in Sanitize.
            foreach (var item in info.ObjectProperties)
                Sanitize(item.GetValue(value));

            // Only writable string properties are rewritten, and a null or empty value is left as
            // it is.
            foreach (var item in info.PropertiesToSanitize.Where(p => p.CanWrite))
            {
                var sanitizedValue = item.GetValue(value) as string;

                if (!string.IsNullOrEmpty(sanitizedValue))
                {
                    sanitizedValue = ControlCharacterSanitizer.Remove(sanitizedValue);
                    item.SetValue(value, sanitizedValue);
                }
            }

            return value;
        }

        public bool SanitizeCollection(object values)
        {
            var isCollection = false;

            if (values is IList collection)
            {
                // An IList is written back by index when an element changed, because a cleaned
                // string element is a new instance. A read-only or fixed-size list whose element
                // changes will throw here.
                for (var i = 0; i < collection.Count; i++)
                {
                    var element = collection[i];
                    var cleaned = Sanitize(element);
                    if (!Equals(cleaned, element))
                        collection[i] = cleaned;
                }

                isCollection = true;
            }
            else if (values is IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                    Sanitize(item);

                isCollection = true;
            }

            return isCollection;
        }

        /// <summary>
        /// Builds the entry for a type, stores it, then recursively prepares entries for element
        /// and nested types. Storing before recursing ends cycles, because a type that refers to
        /// itself finds its own entry at the first TryGetValue.
        /// </summary>
        private CacheInfo RetrieveCacheInfo(Type type)
        {
            if (_cache.TryGetValue(type, out CacheInfo cache))
                return cache;

            cache = new CacheInfo();

            foreach (var prop in type.GetProperties())
            {
                var attribute = prop.GetCustomAttribute<SanitizeAttribute>();
                if (attribute != null)
                {
                    // string is tested first because it also implements IEnumerable. For example,
                    // a marked List<Address> goes to CollectionProperties and a marked Address
                    // goes to ObjectProperties.
                    if (prop.PropertyType == typeof(string))
                        cache.PropertiesToSanitize.Add(prop);
                    else if (prop.PropertyType.IsArray || typeof(IEnumerable).IsAssignableFrom(prop.PropertyType))
                        cache.CollectionProperties.Add(prop);
                    else
                        cache.ObjectProperties.Add(prop);
                }
            }
            // GetOrAdd keeps whichever entry another thread stored first, and the recursion below
            // uses that stored entry.
            cache = _cache.GetOrAdd(type, cache);

            foreach (var item in cache.CollectionProperties)
            {
                // Arrays prepare their element type and generic collections their first type
                // argument. Other collections are scanned when Sanitize meets their elements.
                if (item.PropertyType.IsArray)
                    RetrieveCacheInfo(item.PropertyType.GetElementType());
                else if (item.PropertyType.IsGenericType)
                    RetrieveCacheInfo(item.PropertyType.GetGenericArguments().First());
            }

            foreach (var item in cache.ObjectProperties)
                RetrieveCacheInfo(item.PropertyType);

            return cache;
        }

        private ConcurrentDictionary<Type, CacheInfo> GetCache() => _cache;
    }
}

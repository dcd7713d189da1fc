// Stands in for the cloud REST services (AgentHub, Core, Customers, Registry, Trust, Identity Management,
// connect-url, log shipping): the in-memory state behind them, one JSON document per route.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Stubs.CloudServices
{
    /// <summary>
    /// Documents keyed by route ("trust/root/ping", "customers/abc?force=true"), compared without
    /// case. A route's children are the routes one segment below it.
    /// </summary>
    public sealed class RouteStore
    {
        private readonly ConcurrentDictionary<string, string> _documents =
            new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Put(string route, string json) => _documents[route] = json;

        public bool TryAdd(string route, string json) => _documents.TryAdd(route, json);

        public bool TryGet(string route, out string json) => _documents.TryGetValue(route, out json);

        public bool Remove(string route) => _documents.TryRemove(route, out _);

        /// <summary>
        /// Removes the route, with any query, and every route below it.
        /// </summary>
        public bool RemoveTree(string route)
        {
            var removed = false;
            foreach (var key in _documents.Keys.Where(k => k.Equals(route, StringComparison.OrdinalIgnoreCase)
                                                           || k.StartsWith(route + "/", StringComparison.OrdinalIgnoreCase)
                                                           || k.StartsWith(route + "?", StringComparison.OrdinalIgnoreCase)))
            {
                removed |= Remove(key);
            }

            return removed;
        }

        public IReadOnlyList<string> Children(string route)
        {
            var prefix = route + "/";
            return _documents
                .Where(d => d.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                            && d.Key.IndexOf('/', prefix.Length) < 0 && d.Key.IndexOf('?', prefix.Length) < 0)
                .OrderBy(d => d.Key, StringComparer.OrdinalIgnoreCase)
                .Select(d => d.Value)
                .ToList();
        }
    }
}

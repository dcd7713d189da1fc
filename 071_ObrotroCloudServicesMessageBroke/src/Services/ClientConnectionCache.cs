/*
 * Keeps at most one client connection per topic, matched through NormalizeTopicComparer, in a
 * concurrent dictionary shared across threads. Lookups report a connection only when it is present
 * and connected. Adding replaces an entry only when the stored connection has disconnected, and
 * the old one is then disposed. Clear disposes every connection it removes.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.SignalBus.Galnozo;

namespace Obrotro.CloudServices.MessageBroker.Services
{
    [ExcludeFromCodeCoverage]
    public class ClientConnectionCache : IClientConnectionCache
    {
        private readonly ConcurrentDictionary<string, IClientConnection> _connections = new ConcurrentDictionary<string, IClientConnection>(new NormalizeTopicComparer());

        public bool HasValidConnection(string topic)
        {
            return _connections.TryGetValue(topic, out var conn) && conn != null && conn.IsConnected;
        }

        /// <summary>
        /// Returns false without storing anything when a connected entry already exists or when
        /// another thread changed the entry first; in that case the passed connection is not
        /// disposed here.
        /// </summary>
        public bool TryAddOrUpdate(string topic, IClientConnection connection)
        {
            var added = false;
            if (_connections.TryGetValue(topic, out var conn))
            {
                if (!conn.IsConnected)
                {
                    // TryUpdate compares against the value read above, so a concurrent replacement
                    // makes this fail instead of overwriting a newer connection.
                    if (_connections.TryUpdate(topic, connection, conn))
                    {
                        conn.Dispose();
                        added = true;
                    }
                }
            }
            else
            {
                added = _connections.TryAdd(topic, connection);
            }

            return added;
        }

        public bool TryGet(string topic, out IClientConnection connection)
        {
            if (_connections.TryGetValue(topic, out connection))
            {
                return connection?.IsConnected == true;
            }

            return false;
        }

        public bool TryRemove(string topic, out IClientConnection connection)
        {
            return _connections.TryRemove(topic, out connection);
        }

        public bool Any() => _connections.Any();

        public ICollection<IClientConnection> GetConnections() => _connections.Values;

        public int CountActive() => _connections.Count(x => x.Value.IsConnected);

        public void Clear()
        {
            // The keys are copied first so entries can be removed and disposed during the loop.
            var keys = new List<string>(_connections.Keys);
            foreach (var key in keys)
            {
                if (_connections.TryRemove(key, out var conn))
                {
                    conn.Dispose();
                }
            }

            _connections.Clear();
        }
    }
}

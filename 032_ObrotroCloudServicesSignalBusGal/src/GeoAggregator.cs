/*
 * Keeps one MessagingGeoConnection per geo URL in a dictionary and fans start, stop, abort and
 * topic updates out to all of them. The constructor only creates the initial connections; StartAll
 * must run before they open. UpdateTopics stores the last topic list, so a connection that
 * replaces another through UrlChanged receives the same topics. The _syncLock is taken only by
 * AllGeoConnectionsEstablished, UpdateTopics and AddConnection. Other members read and change the
 * concurrent dictionary without it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    internal sealed class GeoAggregator : IDisposable
    {
        /// <summary>
        /// Keys match by URL and geo value. Because the field is typed as IDictionary, Add throws
        /// ArgumentException on a duplicate key.
        /// </summary>
        private readonly IDictionary<MessagingGeoConnectUrl, MessagingGeoConnection> _connections = new ConcurrentDictionary<MessagingGeoConnectUrl, MessagingGeoConnection>();
        private readonly IMessagingClientFactory _messagingClientFactory;
        private readonly Func<string, string, string, ISignalBusConnection> _factory;
        private readonly ILogger _logger;

        /// <summary>
        /// Last list passed to UpdateTopics. UrlChanged pushes it to the replacement connection.
        /// </summary>
        private string[] _topics = Array.Empty<string>();

        private readonly object _syncLock = new object();

        public GeoAggregator(IMessagingClientFactory messagingClientFactory, IEnumerable<MessagingGeoConnectUrl> messagingGeoConnectUrls, Func<string, string, string, ISignalBusConnection> geoConnectionFactory, ILogger logger)
        {
            _messagingClientFactory = messagingClientFactory;
            _factory = geoConnectionFactory;
            _logger = logger;

            foreach (var messagingGeoConn in messagingGeoConnectUrls)
            {
                Add(messagingGeoConn);
            }
        }

        /// <summary>
        /// An empty aggregator reports true, because All over no entries is true.
        /// </summary>
        public bool AllGeoConnectionsEstablished()
        {
            lock (_syncLock)
            {
                return _connections.All(x => x.Value != null && x.Value.IsConnected);
            }
        }

        public bool Add(MessagingGeoConnectUrl messagingGeoUrl)
        {
            // A duplicate key is left as is and reports false. Added connections are not started
            // here.
            if (_connections.ContainsKey(messagingGeoUrl))
            {
                return false;
            }

            var messagingGeoConn = new MessagingGeoConnection(_messagingClientFactory, messagingGeoUrl, _factory, _logger);
            _connections.Add(messagingGeoUrl, messagingGeoConn);

            return true;
        }

        /// <summary>
        /// Starts run concurrently. WhenAll waits for every one and faults if any fails. Each Start
        /// throws if its connection is already started, so a second StartAll fails.
        /// </summary>
        public Task StartAll(CancellationToken cancelToken)
        {
            var tasks = new List<Task>();
            
            // Start each of the MessagingGeoConnections in parallel.
            tasks.AddRange(_connections.Values.Select(messagingGeo => messagingGeo.Start(cancelToken)));

            return Task.WhenAll(tasks);
        }

        public Task AddAndStart(MessagingGeoConnectUrl geoConnectUrl, CancellationToken cancelToken)
        {
            // For a duplicate, a completed Task<bool> with false is returned. Callers only see a
            // Task, so this looks like success.
            if (_connections.ContainsKey(geoConnectUrl))
            {
                return Task.FromResult(false);
            }

            var messagingGeoConn = new MessagingGeoConnection(_messagingClientFactory, geoConnectUrl, _factory, _logger);
            // The connection is added before it opens, so AllGeoConnectionsEstablished reports
            // false until the open completes.
            AddConnection(geoConnectUrl, messagingGeoConn);

            return messagingGeoConn.Start(cancelToken);
        }

        /// <summary>
        /// Connections that were never started return at once from Stop.
        /// </summary>
        public Task StopAll(CancellationToken cancelToken)
        {
            var tasks = new List<Task>();
            
            // Try to stop each of the MessagingGeoConnections in parallel.
            tasks.AddRange(_connections.Values.Select(c => c.Stop(cancelToken)));

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// Synchronous teardown; entries stay in the dictionary and can be started again.
        /// </summary>
        public void AbortAll()
        {
            foreach (var connection in _connections.Values)
            {
                connection.Abort();
            }
        }

        public async Task RemoveAndStop(MessagingGeoConnectUrl connectUrl, CancellationToken cancelToken)
        {
            // Nothing happens for an unknown URL.
            if(_connections.TryGetValue(connectUrl, out var messagingGeoConn) && null != messagingGeoConn)
            {
                await messagingGeoConn.Stop(cancelToken);
                // The entry is removed only after Stop completes. If Stop throws (for example on a
                // cancelled token), the entry stays.
                _connections.Remove(connectUrl);
            }
        }

        /// <summary>
        /// Connections are disposed without a graceful close.
        /// </summary>
        public void Dispose()
        {
            foreach (var connection in _connections.Values)
            {
                connection.Dispose();
            }

            _connections.Clear();
        }

        /// <summary>
        /// Pushes the new topic list to every connection one at a time.
        /// </summary>
        public void UpdateTopics(string[] topics, CancellationToken cancelToken)
        {
            lock (_syncLock)
            {
                // Update each of the MessagingGeoConnections with the topics
                foreach (var connection in _connections.Values)
                {
                    // Blocks on each connection in turn while holding the lock. A cancelled token
                    // makes Wait throw, leaving _topics unchanged and later connections not
                    // updated. With an empty array, each connection logs an error and returns
                    // without a server call, and _topics still becomes empty.
                    connection.UpdateTopics(topics, cancelToken).Wait(cancelToken);
                }

                _topics = topics;
            }
        }

        /// <summary>
        /// Example: previous (urlA, "eu"), new (urlB, "eu"). The urlA entry is stopped and removed,
        /// urlB is added and started, then the stored topics are pushed. Nothing happens if urlA is
        /// not present. CancellationToken.None means these steps cannot be cancelled.
        /// </summary>
        public async Task UrlChanged(MessagingGeoConnectUrl newGeoConnectUrl, MessagingGeoConnectUrl previousGeoConnectUrl)
        {
            if (ConnectionExistsFor(previousGeoConnectUrl))
            {
                await RemoveAndStop(previousGeoConnectUrl, CancellationToken.None);
                await AddAndStart(newGeoConnectUrl, CancellationToken.None);

                if (_connections.TryGetValue(newGeoConnectUrl, out var connection))
                {
                    await connection.UpdateTopics(_topics, CancellationToken.None);
                }
            }
        }

        public bool ConnectionExistsFor(MessagingGeoConnectUrl geoConnectUrl)
        {
            return _connections.TryGetValue(geoConnectUrl, out _);
        }

        public async Task SendAsync(string geo, ProtocolMessage message)
        {
            // Geo matching is ordinal and case-sensitive. The first match receives the message.
            // When no geo matches, the message is silently dropped.
            foreach (var conn in _connections)
            {
                var geoConn = conn.Value;
                if (geoConn.Geo.Equals(geo))
                {
                    await geoConn.SendAsync(message).ConfigureAwait(false);
                    return;
                }
            }
        }

        public string GetConnectedGeoSubscriberId(string geo)
        {
            MessagingGeoConnection result = null;
            // SingleOrDefault throws InvalidOperationException if two URLs share the geo. When
            // none match, the default pair has a null Value, which leads to the exception below.
            result = _connections.SingleOrDefault(x =>
                x.Key.Geo.Equals(geo)).Value;

            if (result == null)
            {
                throw new GeoAggregatorException("No connection exists for geo: " + geo);
            }

            if (!result.IsConnected)
            {
                throw new GeoAggregatorException("Cannot get subscriber id for geo connection which is not connected");
            }

            return result.GetSubscriberId();
        }

        /// <summary>
        /// Gets the geos of all connections that are currently connected.
        /// </summary>
        /// <returns>A list containing the geo of each connected connection.</returns>
        public List<string> GetConnectedGeos()
        {
            // Connected means the connection's transport reports Connected at the time of the
            // call.
            return _connections.Where(x => x.Value.IsConnected).Select(x => x.Key.Geo).ToList();
        }
        /// <summary>
        /// Takes the lock for the insert, but still throws on a duplicate key.
        /// </summary>
        internal bool AddConnection(MessagingGeoConnectUrl geoConnectUrl, MessagingGeoConnection messagingGeoConnection)
        {
            lock (_syncLock)
            {
                _connections.Add(geoConnectUrl, messagingGeoConnection);

                return true;
            }
        }

        public int GetConnectionCount()
        {
            // Counts only connected entries, not all entries.
            return _connections.Count(x => x.Value.IsConnected);
        }
    }
}

/*
 * Keeps one set of messaging connections per geo through a GeoAggregator, built from the addresses
 * the address provider returns. StartAsync moves the kernel from None through Opening to Open,
 * fetches the geo addresses, starts every connection, then launches two loops that run until the
 * shutdown token is cancelled: one re-fetches addresses and adds, removes or re-points geos, the
 * other periodically pushes the topic list to all geos again. Topics, sends and geo changes are
 * accepted only while Open, and state changes happen under _stateLock. Stop cancels the loops,
 * waits for them and then stops the connections, all within one timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class MultiGeoSignalBusHostKernel : ISignalBusHostKernel
    {
        private static readonly TimeSpan DefaultPollInterval = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan DefaultTopicSyncInterval = TimeSpan.FromHours(1);
        /// <summary>
        /// Used when no jitter is supplied, so every connection gets a reconnect jitter.
        /// </summary>
        private static readonly TimeSpan DefaultReconnectExtraJitter = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Time budget Dispose gives Stop.
        /// </summary>
        private static readonly TimeSpan SignalBusDisconnectTimeout = TimeSpan.FromMinutes(1);
        private readonly IMessagingClientFactory _messagingServerClientFactory;
        private GeoAggregator _messagingGeos;
        private readonly IMultiGeoConnectionAddressProvider _multiGeoConnectionAddressProvider;
        private readonly IMultiplexingConnectionFactory _multiplexingConnectionFactory;
        private readonly IAuthentication _authentication;
        private readonly ILogger _logger;
        private readonly CancellationTokenSource _shutdownCts;
        private readonly TimeSpan _pollingInterval;
        private readonly TimeSpan _syncTopicsInterval;
        /// <summary>
        /// Geo addresses from the latest fetch; each poll diffs the new list against this snapshot
        /// by geo name.
        /// </summary>
        private List<MessagingGeoConnectUrl> _lastGeos = new List<MessagingGeoConnectUrl>();
        private Task _pollingTask;
        private Task _topicSyncTask;
        private Task _stopTask;
        /// <summary>
        /// Guarded by _stateLock; only None allows StartAsync, only Open allows topic changes and
        /// sends.
        /// </summary>
        private KernelState _kernelState;
        /// <summary>
        /// Local copy of subscribed topics, pushed in full to every geo on each change and on each
        /// periodic sync.
        /// </summary>
        private List<string> _topics = new List<string>();
        private readonly object _stateLock = new object();
        private readonly TimeSpan? _reconnectExtraJitter;
        /// <summary>
        /// Refreshed on every address fetch; while false, AddGeo and RemoveGeo only log a warning.
        /// </summary>
        private bool _multiGeoSupported;

        /// <summary>
        /// The Default/Unknown GEO. This individual connection will subscribe to all topics,
        /// whether they are intended for a particular GEO or not. This regular connection will be part of
        /// all messaging channels, it is not geo-specific.
        /// </summary>
        public const string DefaultOrUnknownGeo = "UnknownOrDefaultGeo";

        /// <summary>
        /// Adapts a synchronous address delegate to the provider interface and forwards to the main
        /// constructor.
        /// </summary>
        public MultiGeoSignalBusHostKernel(
            Func<string, IMessagingServerClient> messagingClientFactory,
            Func<ConnectUrl2Response> connectionAddressProvider,
            IAuthentication authentication,
            Func<MultiplexingConnectionParameters, ISignalBusConnection> connectionFactory,
            TimeSpan? pollingInterval = null,
            TimeSpan? reconnectExtraJitter = null,
            ILogger logger = null,
            TimeSpan? syncTopicsInterval = null) :
            this(
                MessagingClientFactory.Wrap(messagingClientFactory),
                DelegatingMultiGeoConnectionAddressProvider.Wrap(connectionAddressProvider),
                authentication,
                DelegatingMultiplexingConnectionFactory.Wrap(connectionFactory),
                pollingInterval,
                reconnectExtraJitter,
                logger, 
                syncTopicsInterval)
        { }

        /// <summary>
        /// Same as above, but for an address delegate that is asynchronous and takes a cancellation
        /// token.
        /// </summary>
        public MultiGeoSignalBusHostKernel(
            Func<string, IMessagingServerClient> messagingClientFactory,
            Func<CancellationToken, Task<ConnectUrl2Response>> connectionAddressProvider,
            IAuthentication authentication,
            Func<MultiplexingConnectionParameters, ISignalBusConnection> connectionFactory,
            TimeSpan? pollingInterval = null,
            TimeSpan? reconnectExtraJitter = null,
            ILogger logger = null,
            TimeSpan? syncTopicsInterval = null) :
            this(
                MessagingClientFactory.Wrap(messagingClientFactory),
                DelegatingMultiGeoConnectionAddressProvider.Wrap(connectionAddressProvider),
                authentication,
                DelegatingMultiplexingConnectionFactory.Wrap(connectionFactory),
                pollingInterval,
                reconnectExtraJitter,
                logger,
                syncTopicsInterval)
        { }

     

        /// <summary>
        /// The main constructor. The address provider, authentication and connection factory must
        /// not be null; a null logger becomes an EventSourceLogger, and a null polling or sync
        /// interval becomes 5 seconds or 1 hour.
        /// </summary>
        public MultiGeoSignalBusHostKernel(
            IMessagingClientFactory messagingServerClientFactory,
            IMultiGeoConnectionAddressProvider multiGeoConnectionAddressProvider,
            IAuthentication authentication,
            IMultiplexingConnectionFactory multiplexingConnectionFactory,
            TimeSpan? pollingInterval = null,
            TimeSpan? reconnectExtraJitter = null,
            ILogger logger = null,
            TimeSpan? syncTopicsInterval = null)
        {
            // Null counts as the default and passes; an explicit zero or negative interval throws.
            if (pollingInterval.GetValueOrDefault(DefaultPollInterval) <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(pollingInterval));
            }

            _messagingServerClientFactory = messagingServerClientFactory;
            _multiGeoConnectionAddressProvider = multiGeoConnectionAddressProvider ?? throw new ArgumentException(nameof(multiGeoConnectionAddressProvider));
            _authentication = authentication ?? throw new ArgumentException(nameof(authentication));
            _multiplexingConnectionFactory = multiplexingConnectionFactory ?? throw new ArgumentException(nameof(multiplexingConnectionFactory));
            _reconnectExtraJitter = reconnectExtraJitter;
            _logger = logger ?? new EventSourceLogger();
            _shutdownCts = new CancellationTokenSource();
            _pollingInterval = pollingInterval ?? DefaultPollInterval;
            _syncTopicsInterval = syncTopicsInterval ?? DefaultTopicSyncInterval;
        }

        /// <summary>
        /// Set true only once every geo connection has started, and cleared when StopConnections
        /// finishes.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Delegates to the aggregator, so it has meaning only after StartAsync has created it.
        /// </summary>
        public bool IsConnected => _messagingGeos.AllGeoConnectionsEstablished();

        /// <summary>
        /// Raised before each address poll; handlers run together and are awaited as a group, and
        /// their errors are logged without stopping the poll.
        /// </summary>
        public event Func<object, EventArgs, Task> Polling;

        /// <summary>
        /// Raised before each periodic topic push, under the same rules as Polling.
        /// </summary>
        public event Func<object, EventArgs, Task> SynchronisingTopics;
        

        /// <summary>
        /// Stops within one minute, then disposes the aggregator and the shutdown token source.
        /// </summary>
        public void Dispose()
        {
            Stop(SignalBusDisconnectTimeout);
            _messagingGeos?.Dispose();
            _shutdownCts.Dispose();
        }

        /// <summary>
        /// Start the Webcloud messaging channel and kick off geo polling
        /// </summary>
        /// <param name="cancellationToken">
        /// Token to signal... this operation has waited too long
        /// </param>
        /// <returns>
        /// Awaitable task
        /// </returns>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The check and the move to Opening share one lock, so if StartAsync is called
                // concurrently only one call proceeds.
                lock (_stateLock)
                {
                    // Start may only be called once
                    if (_kernelState != KernelState.None)
                    {
                        throw new InvalidOperationException("MultiGeoSignalBusHostKernel has already been started.");
                    }

                    _kernelState = KernelState.Opening;
                }

                // lookup all the connection urls
                await ConnectToAllGeos(cancellationToken);
                
                // kick off polling task
                _pollingTask = PollForGeoConnectionUrlChanges();

                // kick off polling task to detect changes to topics
                _topicSyncTask = PeriodicallySynchroniseTopics();
            }
            catch (OperationCanceledException)
            {
                // Drops any connections already created before the token fired.
                _messagingGeos?.AbortAll();
                lock (_stateLock)
                {
                    _kernelState = KernelState.None;
                }

                // throw as we have a change the connection can fail, we don't want to manage any state if it does
                throw;
            }
        }

        /// <summary>
        /// Stop the messaging connections and polling
        /// </summary>
        /// <param name="timeout">
        /// Amount of time to allow for the operation to complete.
        /// </param>
        public void Stop(TimeSpan timeout)
        {
            // Concurrent or repeated calls share one StopAsync run while it is unfinished; the
            // state is set to Close whatever happens.
            Task t;

            lock (_stateLock)
            {
                if (_stopTask == null || _stopTask.IsCompleted)
                {
                    _stopTask = StopAsync(timeout);
                }

                _kernelState = KernelState.Close;

                t = _stopTask;
            }

            try
            {
                t?.Wait(timeout);
            }
            catch (Exception)
            {
                // If waiting throws, for example because StopAsync hit its timeout, every
                // connection is aborted before the exception is rethrown.
                Abort();
                throw;
            }
        }

        /// <summary>
        /// Adds a topic
        /// </summary>
        /// <param name="topic">The topics to add</param>
        /// <param name="cancellationToken">Sets the timeout for this method (since it should not be long-running, this is
        /// not made visible to callers</param>
        public Task AddTopic(string topic, CancellationToken cancellationToken)
        {
            return AddNamespace(topic, cancellationToken);
        }

        /// <summary>
        /// Removes a topic
        /// </summary>
        /// <param name="topic">The topic to remove</param>
        /// <param name="cancellationToken">Sets the timeout for this method (since it should not be long-running, this is
        /// not made visible to callers</param>
        public Task RemoveTopic(string topic, CancellationToken cancellationToken)
        {
            return RemoveNamespace(topic, cancellationToken);
        }

        /// <summary>
        /// Add a namespace (topic)
        /// Any new namespace will be subscribed to by all geo connections
        /// </summary>
        /// <param name="namespace">Namespace (topic) to subscribe to</param>
        public Task AddNamespace(string @namespace, CancellationToken cancellationToken)
        {
            // Ignored unless Open. A topic is added only once, and the whole list is pushed to
            // every geo with a token that fires on either shutdown or the caller's token.
            lock (_stateLock)
            {
                if (_kernelState != KernelState.Open)
                {
                    return Task.CompletedTask; // we can't do anything
                }


                if (!_topics.Contains(@namespace))
                    _topics.Add(@namespace);

                // UpdateTopics is called synchronously under the lock, and the linked source is
                // disposed as soon as it returns.
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(_shutdownCts.Token, cancellationToken))
                {
                    _messagingGeos?.UpdateTopics(_topics.ToArray(), cts.Token);
                }
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Remove a namespace (topic)
        /// Namespace will be unsubscribed to all geo connections
        /// </summary>
        /// <param name="namespace">Namespace (topic) to subscribe to</param>
        public Task RemoveNamespace(string @namespace, CancellationToken cancellationToken)
        {
            lock (_stateLock)
            {
                if (_kernelState != KernelState.Open)
                {
                    return Task.CompletedTask; // we can't do anything
                }

                // Removing an absent topic changes nothing, but the unchanged list is still pushed
                // again.
                if (_topics.Contains(@namespace))
                    _topics.Remove(@namespace);

                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(_shutdownCts.Token, cancellationToken))
                {
                    _messagingGeos?.UpdateTopics(_topics.ToArray(), cts.Token);
                }

                return Task.CompletedTask; 
            }
        }

        /// <summary>
        /// Called by the poll loop for a newly reported geo. Before the kernel is Open the geo is
        /// only registered without a token, as the existing note explains; once Open it is added
        /// and started under the shutdown token.
        /// </summary>
        internal Task AddGeo(MessagingGeoConnectUrl geoConnectUrl)
        {
            lock (_stateLock)
            {
                if (!_multiGeoSupported)
                {
                    _logger.WriteWarning("Not adding geo connection: multiGeo support is disabled");
                    return Task.CompletedTask;
                }

                if (_kernelState != KernelState.Open)
                {
                    // we haven't finished starting - don't use cancellation tokens here
                    // without waiting for connections to be removed... this can
                    // cause us to not remove new connections from our GeoAggregator
                    _messagingGeos?.Add(geoConnectUrl);
                    return Task.CompletedTask;
                }

                var task = _messagingGeos?.AddAndStart(geoConnectUrl, _shutdownCts.Token);

                // A null aggregator while Open surfaces as an exception instead of a silent no-op.
                return task ?? throw new InvalidOperationException("Could not add Geo");
            }
        }

        /// <summary>
        /// Unlike AddGeo this does not check the kernel state; it removes and stops the geo's
        /// connections with the caller's token.
        /// </summary>
        internal Task RemoveGeo(MessagingGeoConnectUrl geoConnectUrl, CancellationToken cancellationToken)
        {
            lock (_stateLock)
            {
                if (!_multiGeoSupported)
                {
                    _logger.WriteWarning("Not removing geo connection: multiGeo support is disabled");
                    return Task.CompletedTask;
                }

                var task =  _messagingGeos?.RemoveAndStop(geoConnectUrl, cancellationToken);

                return task ?? throw new InvalidOperationException("Could not remove geo");
            }
        }
        
        public int GetConnectionCount()
        {
            // Returns 0 before StartAsync has built the aggregator.
            return _messagingGeos?.GetConnectionCount() ?? 0;
        }

        /// <summary>
        /// Abort Signalbus connection
        /// </summary>
        public void Abort()
        {
            // Cancelling first makes both loops exit; connections are then aborted at once,
            // without waiting for a graceful close.
            _shutdownCts.Cancel();

            lock (_stateLock)
            {
                _kernelState = KernelState.Close;
                _messagingGeos?.AbortAll();
            }
        }

        /// <summary>
        /// Send a message by geo.
        /// </summary>
        /// <param name="message">the message to send.</param>
        /// <param name="geo">the geo target of the message</param>
        /// <returns>Awaitable task</returns>
        public async Task SendAsync(ProtocolMessage message, string geo = null)
        {
            lock(_stateLock)
            {
                if(_kernelState != KernelState.Open)
                {
                    throw new InvalidOperationException("MultiGeoSignalBusHostKernel is not started.");
                }
            }

            await _messagingGeos.SendAsync(geo ?? DefaultOrUnknownGeo, message).ConfigureAwait(false);
        }

        public string GetSubscriberId(string geo)
        {
            return _messagingGeos.GetConnectedGeoSubscriberId(geo);
        }

        public List<string> GetConnectedGeos()
        {
            return _messagingGeos.GetConnectedGeos();
        }

        /// <summary>
        /// Replace the list of all topics being listened to
        /// </summary>
        public void SetTopics(string[] topics, CancellationToken cancel)
        {
            _messagingGeos.UpdateTopics(topics, cancel);

            // We keep a local list of topics as well
            _topics = topics.ToList();
        }

        #region Private methods
        /// <summary>
        /// Builds the aggregator from the fetched addresses and starts every connection; the kernel
        /// becomes Open only after StartAll completes.
        /// </summary>
        private async Task ConnectToAllGeos(CancellationToken cancelToken)
        {
            _logger.WriteInfo("MultiGeoSignalBusHostKernel.ConnectToAllGeos - Connecting...");

            lock (_stateLock)
            {
                _kernelState = KernelState.Opening;
            }

            _lastGeos = await GetMessagingGeoConnectUrls(cancelToken);

            _messagingGeos = new GeoAggregator(
                _messagingServerClientFactory,
                _lastGeos, 
                (subscriberId, geo, messagingUri) =>
                {
                    var connectionparameters = CreateConnectionParameters(
                        subscriberId,
                        messagingUri,
                        _authentication,
                        geo,
                        _reconnectExtraJitter);

                    return _multiplexingConnectionFactory.CreateConnection(connectionparameters);
                },
                _logger);
                
            await _messagingGeos.StartAll(cancelToken).ConfigureAwait(false);

            lock (_stateLock)
            {
                _kernelState = KernelState.Open;
                IsStarted = true;
            }

            _logger.WriteInfo("MultiGeoSignalBusHostKernel.ConnectToAllGeos - Connected.");
        }

        private static MultiplexingConnectionParameters CreateConnectionParameters(
            string instanceId,
            string connectionUri,
            IAuthentication authentication,
            string geo,
            TimeSpan? reconnectExtraJitter = null
        )
        {
            Uri messagingUri = BuildSignalBusUri(connectionUri);

            return new MultiplexingConnectionParameters(messagingUri, authentication, reconnectExtraJitter ?? DefaultReconnectExtraJitter, geo, instanceId);
        }

        /// <summary>
        /// An http address becomes ws, and https or any other scheme becomes wss, keeping host,
        /// port and path.
        /// </summary>
        private static Uri BuildSignalBusUri(string connectionUri)
        {
            Uri uri = new Uri(connectionUri);
            UriBuilder builder = new UriBuilder(uri) { Scheme = uri.Scheme == Uri.UriSchemeHttp ? "ws" : "wss" };
            return builder.Uri;
        }

        /// <summary>
        /// One timeout source bounds the two loop waits and the connection stop together, so the
        /// timeout is a total budget, not a per-step one. Cancelling the shutdown token first is
        /// what lets the loops finish.
        /// </summary>
        private async Task StopAsync(TimeSpan timeout)
        {
            _shutdownCts.Cancel();
            using (var cts = new CancellationTokenSource(timeout))
            {
                await StopTask(_pollingTask, "polling", cts);
                await StopTask(_topicSyncTask, "topicSync", cts);

                try
                {
                    await StopConnections(cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException e)
                {
                    // Running out of time while stopping connections is reported to callers as a
                    // timeout, not as a cancellation.
                    throw new TimeoutException("Timeout stopping.", e);
                }
                finally
                {
                    _topicSyncTask = null;
                    _pollingTask = null;
                }
            }
        }

        /// <summary>
        /// Races the task against an infinite delay that ends only when the timeout source is
        /// cancelled, so whichever finishes first decides the outcome; a task that finishes in time
        /// is disposed.
        /// </summary>
        private async Task StopTask(Task taskToStop, string taskName, CancellationTokenSource cancellationTokenSource)
        {
            if (taskToStop != null)
            {
                // Don't use
                // if (!timeoutTask.Wait(millisecondsTimeout)) throw new TimeoutException($"Timeout waiting for {name} to stop")
                // here. There is a potential for deadlock as we await _pollingTask within the polling
                // task.
                var timeoutTask = Task.Delay(Timeout.Infinite, cancellationTokenSource.Token);
                var task = await Task.WhenAny(taskToStop, timeoutTask).ConfigureAwait(false);

                if (task == timeoutTask)
                {
                    _logger?.WriteWarning($"MultiGeoSignalBusHostKernel.StopTask - Timeout stopping {taskName}.");
                    throw new TimeoutException($"Timeout waiting for {taskName} to stop.");
                }
                else
                {
                    taskToStop.Dispose();
                }
            }

        }

        /// <summary>
        /// The state is Closing while the connections stop and Close afterwards, even when stopping
        /// fails or times out.
        /// </summary>
        private async Task StopConnections(CancellationToken cancelToken)
        {
            _logger?.WriteInfo("MultiGeoSignalBusHostKernel.StopConnections - Stopping connections.");
            try
            {
                lock (_stateLock)
                {
                    _kernelState = KernelState.Closing;
                }

                if (_messagingGeos != null)
                {
                    await _messagingGeos.StopAll(cancelToken).ConfigureAwait(false);
                    _logger?.WriteInfo("MultiGeoSignalBusHostKernel.StopConnections - SignalBus connections stopped");
                }
            }
            catch (OperationCanceledException)
            {
                _logger?.WriteWarning("Timeout waiting for geo connections to close.");
                throw;
            }
            finally
            {
                lock (_stateLock)
                {
                    _kernelState = KernelState.Close;
                    IsStarted = false;
                }
            }
        }

        /// <summary>
        /// The delay comes before each fetch, so the first check happens one interval after start.
        /// Cancellation ends the loop; any other error is logged and the loop tries again next
        /// interval.
        /// </summary>
        private async Task PollForGeoConnectionUrlChanges()
        {
            while (!_shutdownCts.IsCancellationRequested)
            {
                try
                {
                    var shutdownToken = _shutdownCts.Token;
                    await Task.Delay(_pollingInterval, shutdownToken).ConfigureAwait(false);
                    await FetchConnectionState(shutdownToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    _logger?.WriteInfo("MultiGeoSignalBusHostKernel.PollForGeoConnectionUrlChanges - Canceled.");
                    break;
                }
                catch (Exception ex)
                {
                    _logger?.WriteError("MultiGeoSignalBusHostKernel.PollForGeoConnectionUrlChanges - Received error: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Runs every sync interval while shutdown has not been requested, but pushes only when at
        /// least one topic is known. Handler errors are logged, and errors from the push are logged
        /// without ending the loop.
        /// </summary>
        private async Task PeriodicallySynchroniseTopics()
        {
            while (!_shutdownCts.IsCancellationRequested)
            {
                try
                {
                    var shutdownToken = _shutdownCts.Token;
                    await Task.Delay(_syncTopicsInterval, shutdownToken).ConfigureAwait(false);

                    if (_topics.Count > 0)
                    {
                        try
                        {
                            await OnBeforeSynchronisingTopics().ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            _logger?.WriteError("MultiGeoSignalBusHostKernel.PeriodicallySynchroniseTopics - Error executing synchronising topics: {0}", ex);
                        }

                        // Handlers may run long, so shutdown is checked again before pushing.
                        shutdownToken.ThrowIfCancellationRequested();

                        _messagingGeos.UpdateTopics(_topics.ToArray(), shutdownToken);
                    }
                    else
                    {
                        _logger?.WriteInfo($"MultiGeoSignalBusHostKernel.PeriodicallySynchroniseTopics - No topics to synchronise yet.");
                    }
                }
                catch (OperationCanceledException)
                {
                    _logger?.WriteInfo("MultiGeoSignalBusHostKernel.PeriodicallySynchroniseTopics - Canceled.");
                    break;
                }
                catch (Exception ex)
                {
                    _logger?.WriteError("MultiGeoSignalBusHostKernel.PeriodicallySynchroniseTopics - Received error: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Raises Polling, fetches fresh addresses and diffs them by geo name against the last
        /// snapshot. For example, with last {A:u1, B:u2} and new {A:u3, C:u4}, A is re-pointed to
        /// u3, C is added and B is removed.
        /// </summary>
        private async Task FetchConnectionState(CancellationToken cancelToken)
        {
            try
            {
                await OnBeforePolling().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.WriteError("MultiGeoSignalBusHostKernel.FetchConnectionState - Error executing Polling subscribers: {0}", ex);
            }

            // Skips the fetch if shutdown arrived while handlers ran.
            cancelToken.ThrowIfCancellationRequested();

            var newGeos = await GetMessagingGeoConnectUrls(cancelToken);

            _logger?.WriteInfo("MultiGeoSignalBusHostKernel.FetchConnectionState - Retrieved new connection addresses={0}; old-addresses={1}", FormatLogAddress(newGeos), FormatLogAddress(_lastGeos));

            foreach (var newGeo in newGeos)
            {
                var lastGeos = _lastGeos.Select(x => x.Geo);
                if (lastGeos.Contains(newGeo.Geo))
                {
                    // Single throws if the name appears more than once; the polling loop logs that
                    // and tries again.
                    var lastGeo = _lastGeos.Single(x => x.Geo == newGeo.Geo);
                    if (lastGeo.MessagingConnectUrl != newGeo.MessagingConnectUrl)
                    {
                        var geoConnectUrl = new MessagingGeoConnectUrl(newGeo.MessagingConnectUrl, newGeo.Geo);

                        _logger?.WriteInfo($"MultiGeoSignalBusHostKernel.FetchConnectionState - New address for {geoConnectUrl.Geo} connection: new-address={geoConnectUrl.MessagingConnectUrl};old-address={lastGeo.MessagingConnectUrl}");

                        //update all the connections that pertain to this geo
                        if (_messagingGeos != null)
                        {
                            await _messagingGeos.UrlChanged(geoConnectUrl, lastGeo);
                        }
                    }
                }
                else
                {
                    _logger?.WriteInfo("MultiGeoSignalBusHostKernel.FetchConnectionState - New messaging geo discovered: {0}", newGeo.Geo);

                    // AddGeo reads the multi-geo flag that the fetch above has just refreshed.
                    await AddGeo(newGeo);
                }
            }

            var lastGeoList = _lastGeos.Select(x => x.Geo);
            var newGeoList = newGeos.Select(x => x.Geo);

            foreach (var removedGeo in lastGeoList.Except(newGeoList))
            {
                _logger?.WriteInfo("MultiGeoSignalBusHostKernel.FetchConnectionState - New messaging geo removed: {0}", removedGeo);

                var lastGeo = _lastGeos.SingleOrDefault(x => x.Geo.Equals(removedGeo));

                if (lastGeo != null)
                {
                    await RemoveGeo(lastGeo, cancelToken);
                }
            }

            // The snapshot is replaced only after every change is applied, so an exception part
            // way through leaves the old one and the next poll diffs again from it.
            _lastGeos = newGeos;
        }

        /// <summary>
        /// Orders by geo name descending for stable logs; for example A:u1 and B:u2 give
        /// "(B:u2),(A:u1)".
        /// </summary>
        internal static string FormatLogAddress(List<MessagingGeoConnectUrl> messagingGeoConnectUrls)
        {
            return string.Join(",", messagingGeoConnectUrls.OrderByDescending(x => x.Geo).Select(x => $"({x.Geo}:{x.MessagingConnectUrl})"));
        }

        /// <summary>
        /// Calls every handler with this kernel and EventArgs.Empty and returns one task that
        /// completes when all of them have; if no handler is attached, the task is already
        /// complete.
        /// </summary>
        private Task OnBeforePolling()
        {
            if (Polling == null)
            {
                return Task.FromResult(false);
            }

            var delegates = Polling.GetInvocationList();

            var tasks = delegates.Select(d => ((Func<object, EventArgs, Task>)d)(this, EventArgs.Empty));

            return Task.WhenAll(tasks);
        }

        private Task OnBeforeSynchronisingTopics()
        {
            if (SynchronisingTopics == null)
            {
                return Task.FromResult(false);
            }

            var delegates = SynchronisingTopics.GetInvocationList();

            var tasks = delegates.Select(d => ((Func<object, EventArgs, Task>)d)(this, EventArgs.Empty));

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// Besides returning the addresses, this sets _multiGeoSupported. When multi-geo is off,
        /// the one fallback address is returned under DefaultOrUnknownGeo, so every topic goes
        /// through that single connection.
        /// </summary>
        internal async Task<List<MessagingGeoConnectUrl>> GetMessagingGeoConnectUrls(CancellationToken cancelToken)
        {
            var response = await _multiGeoConnectionAddressProvider.GetConnectionAddressAsync(cancelToken);

            _multiGeoSupported = response.MultiGeoSupportEnabled;

            if (!_multiGeoSupported)
            {
                var fallbackGeo = response.MessagingConnectUrl;

                return new List<MessagingGeoConnectUrl>(1) { new MessagingGeoConnectUrl(fallbackGeo, DefaultOrUnknownGeo) };
            }

            return response.GeoConnectUrls.ToList();
        }

        #endregion

        /// <summary>
        /// Normal order is None, Opening, Open, Closing, Close; Stop and Abort jump to Close, and a
        /// cancelled start returns to None.
        /// </summary>
        private enum KernelState
        {
            None = 0,

            Opening = 1,

            Open = 2,

            Closing = 3,

            Close = 4
        }
    }
}

/*
 * Runs a set of per-namespace signal bus connections through their lifetime. StartAsync does one
 * refresh, then starts a background loop that waits the polling interval, raises Polling and
 * refreshes again until the shutdown token fires. Refreshes, namespace adds and removes, and the
 * stop path all hold _connectionLock, _stateLock guards the kernel state, and _namespaces is
 * locked on itself for every read and write. _connectionState holds the last accepted address and
 * broker flag, and each refresh compares the new reading against it to decide what to close or
 * open. Once Stop or Abort has run, the kernel can't be started again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Client.Transport;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// Keeps one connection per namespace (topic) to the single messaging address the address
    /// provider names, and polls that address. A changed address or broker flag closes and
    /// reopens every connection, a missing address closes them, and a connection that was closed
    /// by the server or failed to open is opened again on the next poll. State moves None,
    /// Opening, Open, then Close.
    /// </summary>
    public class SignalBusHostKernel : ISignalBusHostKernel
    {
        /// <summary>
        /// Used when the second constructor gets no jitter, and passed into every
        /// ConnectionParameters.
        /// </summary>
        private static readonly TimeSpan DefaultReconnectExtraJitter = TimeSpan.FromSeconds(30);
        /// <summary>
        /// How long Dispose gives Stop before it aborts.
        /// </summary>
        private static readonly TimeSpan SignalBusDisconnectTimeout = TimeSpan.FromMinutes(1);

        private readonly IConnectionAddressProvider _connectionAddressProvider;
        private readonly IConnectionFactory _connectionFactory;
        private readonly IAuthentication _authentication;
        private readonly Func<bool> _isMessageBrokerEnabled;
        private readonly TimeSpan _pollingInterval;
        private readonly TimeSpan _reconnectExtraJitter;
        private readonly ILogger _logger;
        /// <summary>
        /// Cancelled by Stop and Abort. It ends the poll loop and, because StartAsync links it in,
        /// a start that is still running.
        /// </summary>
        private readonly CancellationTokenSource _shutdownCts = new CancellationTokenSource();

        /// <summary>
        /// Held by every piece of work that opens or closes connections, so a poll, a namespace
        /// change and a stop never overlap.
        /// </summary>
        private readonly SemaphoreSlim _connectionLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Keys match regardless of case, so "Topic" and "topic" are one namespace.
        /// </summary>
        private readonly Dictionary<string, MessagingNamespace> _namespaces = new Dictionary<string, MessagingNamespace>(StringComparer.OrdinalIgnoreCase);
        private readonly object _stateLock = new object();
        /// <summary>
        /// Starts with no address and the broker flag off, and only a refresh replaces it, always
        /// while holding _connectionLock.
        /// </summary>
        private CloudConnectionState _connectionState = new CloudConnectionState(null, false);
        /// <summary>
        /// Starts at None and changes only under _stateLock.
        /// </summary>
        private KernelState _kernelState;
        private Task _pollingTask;
        /// <summary>
        /// Made by the first Stop; every later Stop waits on this same task.
        /// </summary>
        private Task _stopTask;

        /// <summary>
        /// Wraps the delegates into the provider and factory interfaces, and fixes the message
        /// broker flag at false.
        /// </summary>
        public SignalBusHostKernel(
            Func<string> connectionAddressProvider,
            string[] namespaces,
            IAuthentication authentication,
            Func<ConnectionParameters, ISignalBusConnection> connectionFactory,
            TimeSpan pollingInterval,
            TimeSpan reconnectExtraJitter,
            ILogger logger = null)
            : this(
                DelegatingConnectionAddressProvider.Wrap(connectionAddressProvider),
                namespaces,
                authentication,
                DelegatingConnectionFactory.Wrap(connectionFactory),
                () => false,
                pollingInterval,
                reconnectExtraJitter,
                logger)
        {
        }

        public SignalBusHostKernel(
            IConnectionAddressProvider connectionAddressProvider,
            string[] namespaces,
            IAuthentication authentication,
            IConnectionFactory connectionFactory,
            Func<bool> isMessageBrokerEnabled,
            TimeSpan pollingInterval,
            TimeSpan? reconnectExtraJitter = null,
            ILogger logger = null)
        {
            // The poll loop would spin on a zero interval.
            if (pollingInterval <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(pollingInterval));
            }

            _connectionAddressProvider = connectionAddressProvider ?? throw new ArgumentNullException(nameof(connectionAddressProvider));
            _authentication = authentication ?? throw new ArgumentNullException(nameof(authentication));
            _connectionFactory = connectionFactory ?? throw new ArgumentNullException(nameof(connectionFactory));
            // A null broker flag is read as false on every refresh.
            _isMessageBrokerEnabled = isMessageBrokerEnabled ?? (() => false);
            _pollingInterval = pollingInterval;
            _reconnectExtraJitter = reconnectExtraJitter ?? DefaultReconnectExtraJitter;
            // Without a logger, lines go to the event source.
            _logger = logger ?? new EventSourceLogger();

            // A null array means no namespaces. Names that differ only in case collapse into one
            // entry, and the last one made replaces the earlier ones.
            foreach (var @namespace in namespaces ?? Array.Empty<string>())
            {
                _namespaces[@namespace] = CreateNamespace(@namespace);
            }
        }

        /// <summary>
        /// Raised before each refresh of the poll loop, but not before the refresh that StartAsync
        /// runs.
        /// </summary>
        public event Func<object, EventArgs, Task> Polling;

        /// <summary>
        /// Set only when a start reaches Open, and cleared by StopAsync and Abort.
        /// </summary>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// True while an address is known and every namespace connection is up.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (!_connectionState.IsSignalBusEnabled)
                {
                    return false;
                }

                // With no namespaces, All returns true, so an enabled kernel with none counts as
                // connected.
                return GetNamespaces().All(n => n.Connection?.TransportState == TransportState.Connected);
            }
        }

        /// <summary>
        /// Connects every namespace and starts polling. A missing address or a connection that
        /// fails to open does not fail the start; the poll tries again.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            lock (_stateLock)
            {
                // Only a kernel in None may start, so a second start, or a start after Stop,
                // throws.
                if (_kernelState != KernelState.None)
                {
                    throw new InvalidOperationException("SignalBusHostKernel has already been started.");
                }

                _kernelState = KernelState.Opening;
            }

            try
            {
                // Linked, so that a Stop or Abort during the first refresh cancels it just as the
                // caller's token does.
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _shutdownCts.Token))
                {
                    // The refresh opens with throwOnError false and logs a failed address lookup,
                    // so in practice only cancellation comes out of here.
                    await RefreshConnectionsAsync(cts.Token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled start may be tried again.
                AbortConnections();
                lock (_stateLock)
                {
                    _kernelState = KernelState.None;
                }

                throw;
            }

            lock (_stateLock)
            {
                // A Stop or Abort during the refresh has already set Close; the kernel then stays
                // closed and no poll loop is started.
                if (_kernelState != KernelState.Opening)
                {
                    return;
                }

                _kernelState = KernelState.Open;
                IsStarted = true;
            }

            // The loop task is kept so that StopAsync can wait for it to end.
            _pollingTask = PollForConnectionChanges();
            _logger.WriteInfo("SignalBusHostKernel.StartAsync - Started.");
        }

        public async Task AddNamespace(string @namespace, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(@namespace))
            {
                throw new ArgumentException(nameof(@namespace));
            }

            // Holding the connection lock keeps this add from running alongside a refresh that is
            // iterating over or opening the namespaces.
            await _connectionLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                MessagingNamespace messagingNamespace;
                lock (_namespaces)
                {
                    // A name already present, in any case, is a no-op, and its connection is left
                    // as it is.
                    if (_namespaces.ContainsKey(@namespace))
                    {
                        return;
                    }

                    messagingNamespace = CreateNamespace(@namespace);
                    _namespaces.Add(@namespace, messagingNamespace);
                }

                // Before start the namespace is only registered; the start opens it.
                if (IsOpen && _connectionState.IsSignalBusEnabled)
                {
                    // With throwOnError true, a failed open reaches the caller, but the namespace
                    // stays registered for later polls.
                    await OpenAsync(messagingNamespace, _connectionState.ConnectionAddress, cancellationToken, true).ConfigureAwait(false);
                }
            }
            finally
            {
                _connectionLock.Release();
            }
        }

        public async Task RemoveNamespace(string @namespace, CancellationToken cancellationToken)
        {
            await _connectionLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                MessagingNamespace messagingNamespace;
                lock (_namespaces)
                {
                    // Unknown names are a no-op, and the lookup ignores case as it does in
                    // AddNamespace. A null name throws from the dictionary lookup.
                    if (!_namespaces.TryGetValue(@namespace, out messagingNamespace))
                    {
                        return;
                    }

                    // The namespace is removed before it is closed, so it is gone from later
                    // refreshes even if the close fails.
                    _namespaces.Remove(@namespace);
                }

                await messagingNamespace.CloseAsync(cancellationToken).ConfigureAwait(false);
                _logger.WriteInfo("SignalBusHostKernel.RemoveNamespace - Closed connection for namespace {0}.", @namespace);
            }
            finally
            {
                _connectionLock.Release();
            }
        }

        /// <summary>
        /// Stops polling and closes every connection within the timeout; past it, or on a failure,
        /// every connection is aborted and the error is thrown.
        /// </summary>
        public void Stop(TimeSpan timeout)
        {
            Task task;
            lock (_stateLock)
            {
                // Only the first call starts StopAsync, with that call's timeout. Repeated or
                // concurrent calls share the task, though each one waits with its own timeout.
                if (_stopTask == null)
                {
                    _stopTask = StopAsync(timeout);
                }

                // Set before the stop finishes, so IsOpen turns false at once and AddNamespace
                // stops opening connections.
                _kernelState = KernelState.Close;
                task = _stopTask;
            }

            try
            {
                // Wait also throws, as an AggregateException, when StopAsync fails, for example
                // when its timeout cancels the lock wait or a close. Both the failure and the
                // timeout end in Abort.
                if (!task.Wait(timeout))
                {
                    throw new TimeoutException("Timeout stopping the signal bus host kernel.");
                }
            }
            catch (Exception)
            {
                Abort();
                throw;
            }
        }

        public void Abort()
        {
            // Cancelled first, so the poll loop and any running start see the shutdown.
            _shutdownCts.Cancel();
            lock (_stateLock)
            {
                _kernelState = KernelState.Close;
                IsStarted = false;
            }

            // Runs without the connection lock, so it never waits behind a refresh or a close that
            // is stuck.
            AbortConnections();
        }

        public void Dispose()
        {
            try
            {
                // Errors from Stop, its timeout included, are only logged, so Dispose doesn't
                // throw because of them; the namespaces are disposed either way.
                Stop(SignalBusDisconnectTimeout);
            }
            catch (Exception ex)
            {
                _logger.WriteWarning("SignalBusHostKernel.Dispose - Stop failed: {0}", ex);
            }

            foreach (var messagingNamespace in GetNamespaces())
            {
                messagingNamespace.Dispose();
            }
        }

        protected bool IsOpen
        {
            get
            {
                lock (_stateLock)
                {
                    return _kernelState == KernelState.Open;
                }
            }
        }

        /// <summary>
        /// The connection of the named namespace, or else the first one that is connected.
        /// </summary>
        protected ISignalBusConnection FindConnection(string @namespace)
        {
            lock (_namespaces)
            {
                // The named namespace's connection is returned whatever its transport state, while
                // the fallback takes only one that is Connected. A null or unknown name goes
                // straight to the fallback, which gives null when no connection is up.
                if (@namespace != null
                    && _namespaces.TryGetValue(@namespace, out var named)
                    && named.Connection != null)
                {
                    return named.Connection;
                }

                return _namespaces.Values
                    .Select(n => n.Connection)
                    .FirstOrDefault(c => c != null && c.TransportState == TransportState.Connected);
            }
        }

        private MessagingNamespace CreateNamespace(string @namespace)
        {
            // The lambda builds ConnectionParameters from the address it receives, adds the shared
            // authentication and jitter, and asks the factory for the connection.
            return new MessagingNamespace(@namespace, (namespaceName, connectionUri) =>
            {
                var parameters = new ConnectionParameters(BuildSignalBusUri(connectionUri), _authentication, namespaceName, _reconnectExtraJitter);
                return _connectionFactory.CreateConnection(parameters);
            });
        }

        private List<MessagingNamespace> GetNamespaces()
        {
            lock (_namespaces)
            {
                // Returns a copy, so callers can await over it without holding the lock while
                // namespaces are added or removed.
                return _namespaces.Values.ToList();
            }
        }

        private static Uri BuildSignalBusUri(string connectionUri)
        {
            var uri = new Uri(connectionUri);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return uri;
            }

            return new UriBuilder(uri) { Scheme = uri.Scheme == Uri.UriSchemeHttp ? "ws" : "wss" }.Uri;
        }

        /// <summary>
        /// Reads the address, closes the connections when the state calls for a stop, and opens
        /// the namespaces that have no live connection. A failed address lookup keeps things as
        /// they are.
        /// </summary>
        private async Task RefreshConnectionsAsync(CancellationToken cancellationToken)
        {
            string address;
            try
            {
                // Read before the lock is taken, so a slow provider doesn't hold up adds, removes
                // or a stop.
                address = await _connectionAddressProvider.GetConnectionAddressAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                _logger.WriteError("SignalBusHostKernel.RefreshConnections - Could not get the connection address: {0}", ex);
                return;
            }

            // The broker flag is read again on each refresh and paired with the address into one
            // state to compare with the current one.
            var newState = new CloudConnectionState(address, _isMessageBrokerEnabled());

            await _connectionLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                var current = _connectionState;
                // Closing and starting are both judged against the old state, so a change that
                // calls for both first closes everything, then accepts the new state and reopens
                // below.
                if (current.ShouldStopSignalBusFor(newState))
                {
                    _logger.WriteInfo("SignalBusHostKernel.RefreshConnections - Closing connections to {0}.", current.ConnectionAddress);
                    await CloseConnectionsAsync(cancellationToken).ConfigureAwait(false);
                }

                if (current.ShouldStartSignalBusFor(newState))
                {
                    _logger.WriteInfo("SignalBusHostKernel.RefreshConnections - Connecting to {0}.", newState.ConnectionAddress);
                    _connectionState = newState;
                }
                else if (!newState.IsSignalBusEnabled)
                {
                    // A disabled state is kept even when no start follows, which skips the open
                    // step and becomes what later refreshes compare against. Any other new state
                    // that doesn't call for a start is dropped, and the old address stays.
                    _connectionState = newState;
                }

                // This runs on every refresh while the kernel is enabled, not only after a start,
                // and that is what reopens connections that failed or that the server closed.
                if (_connectionState.IsSignalBusEnabled)
                {
                    foreach (var messagingNamespace in GetNamespaces())
                    {
                        var connection = messagingNamespace.Connection;
                        // A connection that is reconnecting by itself is left to do so.
                        if (connection == null || connection.TransportState == TransportState.Closed)
                        {
                            // With throwOnError false, one namespace that fails to open is logged
                            // and the loop goes on to the next; cancellation still ends the loop.
                            await OpenAsync(messagingNamespace, _connectionState.ConnectionAddress, cancellationToken, false).ConfigureAwait(false);
                        }
                    }
                }
            }
            finally
            {
                _connectionLock.Release();
            }
        }

        private async Task OpenAsync(MessagingNamespace messagingNamespace, string address, CancellationToken cancellationToken, bool throwOnError)
        {
            try
            {
                await messagingNamespace.OpenAsync(address, cancellationToken).ConfigureAwait(false);
                _logger.WriteInfo("SignalBusHostKernel.Open - Opened connection for namespace {0} to {1}.", messagingNamespace.Namespace, address);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Only a cancellation of this token aborts and propagates. Any other
                // OperationCanceledException falls to the general handler below.
                messagingNamespace.Abort();
                throw;
            }
            catch (Exception ex)
            {
                // A connection whose first connect failed cannot be used again; dropping it lets
                // the next poll open a new one.
                _logger.WriteError("SignalBusHostKernel.Open - Could not open connection for namespace {0} to {1}: {2}", messagingNamespace.Namespace, address, ex);
                messagingNamespace.Abort();
                if (throwOnError)
                {
                    throw;
                }
            }
        }

        private Task CloseConnectionsAsync(CancellationToken cancellationToken)
        {
            // All namespaces close at once. The task waits for every close and faults if any of
            // them failed.
            return Task.WhenAll(GetNamespaces().Select(n => n.CloseAsync(cancellationToken)));
        }

        private void AbortConnections()
        {
            foreach (var messagingNamespace in GetNamespaces())
            {
                messagingNamespace.Abort();
            }
        }

        private async Task StopAsync(TimeSpan timeout)
        {
            // Cancelling first breaks the loop's delay and any refresh in progress, which frees
            // the connection lock taken below.
            _shutdownCts.Cancel();
            using (var cts = new CancellationTokenSource(timeout))
            {
                var polling = _pollingTask;
                if (polling != null)
                {
                    // Waits for the loop but no longer than the timeout. WhenAny doesn't throw, so
                    // a loop that faulted and a timer that ran out both just move on.
                    await Task.WhenAny(polling, Task.Delay(Timeout.Infinite, cts.Token)).ConfigureAwait(false);
                }

                // Uses the same timeout token as above, so waiting for the loop, taking the lock
                // and closing all share one time budget; if it runs out, the failed wait reaches
                // Stop, which aborts.
                await _connectionLock.WaitAsync(cts.Token).ConfigureAwait(false);
                try
                {
                    await CloseConnectionsAsync(cts.Token).ConfigureAwait(false);
                    _logger.WriteInfo("SignalBusHostKernel.Stop - Connections closed.");
                }
                finally
                {
                    _connectionLock.Release();
                    lock (_stateLock)
                    {
                        // Cleared even when the close fails.
                        IsStarted = false;
                    }
                }
            }
        }

        private async Task PollForConnectionChanges()
        {
            var shutdownToken = _shutdownCts.Token;
            while (!shutdownToken.IsCancellationRequested)
            {
                try
                {
                    // The delay comes first, so the first poll runs one interval after the start's
                    // own refresh.
                    await Task.Delay(_pollingInterval, shutdownToken).ConfigureAwait(false);
                    await OnBeforePolling().ConfigureAwait(false);
                    // Only the shutdown token is passed, so the caller's start token never reaches
                    // the loop.
                    await RefreshConnectionsAsync(shutdownToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (shutdownToken.IsCancellationRequested)
                {
                    // Only a shutdown ends the loop. Any other error, including a cancellation
                    // that didn't come from the shutdown, is logged and the next interval begins.
                    break;
                }
                catch (Exception ex)
                {
                    _logger.WriteError("SignalBusHostKernel.PollForConnectionChanges - Received error: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Every handler runs and is awaited; a failing handler is logged and the poll goes on.
        /// </summary>
        private async Task OnBeforePolling()
        {
            var polling = Polling;
            if (polling == null)
            {
                return;
            }

            try
            {
                // Every handler is invoked before any is awaited, so the handlers run side by side
                // and the poll waits for the slowest one.
                var tasks = polling.GetInvocationList().Select(d => ((Func<object, EventArgs, Task>)d)(this, EventArgs.Empty));
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Awaiting WhenAll surfaces just one of the handler errors, so only that one is
                // logged.
                _logger.WriteError("SignalBusHostKernel.OnBeforePolling - Error executing Polling subscribers: {0}", ex);
            }
        }

        /// <summary>
        /// A cancelled start goes back from Opening to None, and nothing leaves Close.
        /// </summary>
        private enum KernelState
        {
            None = 0,
            Opening = 1,
            Open = 2,
            Close = 3
        }
    }
}

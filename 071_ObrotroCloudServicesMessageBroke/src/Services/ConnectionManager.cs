/*
 * Connects local provider processes to the cloud signal bus. A named-pipe server reads one
 * provider request at a time, taking its topic and connection id from the message. It then starts
 * a client connection for that topic, caches it and adds the topic as a namespace on the host
 * kernel. Provider messages are forwarded through the kernel, and RemoveTopic, handed to the
 * kernel factory, drops both the namespace and the cached connection. A per-topic lock keeps
 * start, add and remove for one topic apart, one semaphore serializes accepts, and another
 * serializes namespace changes and stopping. The kernel exists only after StartAsync.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.CustomMetrics;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.MessageBroker.NamedPipe;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Pipe;
using Obrotro.CloudServices.SignalBus.Galnozo;
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.MessageBroker.Services
{
    public class ConnectionManager : IConnectionManager, IDisposable
    {
        /// <summary>
        /// Bounds only the read of the first request message after a provider connects; waiting for
        /// the provider to connect is limited only by the caller's token.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(15);
        private readonly IClientConnectionCache _clientConnectionCache;
        private readonly IClientConnectionFactory _clientConnectionFactory;
        /// <summary>
        /// Seconds passed to the kernel's Stop in StopAsync.
        /// </summary>
        private const int StopTimeoutSeconds = 30;
        private bool _disposed;
        /// <summary>
        /// Held for a whole accept iteration, from waiting on the pipe through the cloud add.
        /// StopAsync waits on it too, so the cache is not cleared while a provider is
        /// half-established.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreClientConnection = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Taken after a topic lock by every AddNamespace, RemoveNamespace and kernel Stop, so at
        /// most one kernel namespace change runs at a time across all topics.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreCloudConnection = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Null until the first StartAsync. While it is null, IsConnected reports true and
        /// StopAsync skips Stop.
        /// </summary>
        private ISignalBusHostKernel2 _signalBusHostKernel;
        private readonly ILogContext _logContext;
        private readonly INamedPipeFactory _namedPipeFactory;
        private readonly ISignalBusHostKernelFactory _signalBusHostKernelFactory;
        private readonly ITopicLocks _topicLocks;
        private readonly IConfigurationManager _configurationManager;

        /// <summary>
        /// Only stores dependencies; no pipe or kernel exists until StartAsync.
        /// </summary>
        public ConnectionManager(
            ISignalBusHostKernelFactory signalBusHostKernelFactory,
            IClientConnectionFactory clientConnectionFactory,
            IClientConnectionCache clientConnectionCache,
            IConfigurationManager configurationManager,
            ILogContext logContext,
            INamedPipeFactory namedPipeFactory,
            ITopicLocks topicLocks)
        {
            _signalBusHostKernelFactory = signalBusHostKernelFactory ?? throw new ArgumentNullException(nameof(signalBusHostKernelFactory));
            _clientConnectionFactory = clientConnectionFactory ?? throw new ArgumentNullException(nameof(clientConnectionFactory));
            _clientConnectionCache = clientConnectionCache ?? throw new ArgumentNullException(nameof(clientConnectionCache));
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _namedPipeFactory = namedPipeFactory ?? throw new ArgumentNullException(nameof(namedPipeFactory));
            _topicLocks = topicLocks ?? throw new ArgumentNullException(nameof(topicLocks));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // StopAsync runs here only when the cache holds connections, and this blocks the
                // disposing thread until it finishes.
                if (_clientConnectionCache.Any())
                {
                    StopAsync().GetAwaiter().GetResult();
                }
                _signalBusHostKernel?.Dispose();
                _semaphoreClientConnection?.Dispose();
            }

            _disposed = true;
        }

        /// <inheritdoc/>
        public bool IsConnected => _signalBusHostKernel?.IsConnected ?? true;

        // Create pipe server and wait for providers to connect
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // Being started is judged by cached connections, so this check only trips once at
            // least one provider has connected.
            if (_clientConnectionCache.Any())
            {
                throw new InvalidOperationException($"[Connection manager] already started");
            }

            _logContext.Log.Information($"[Connection manager] starting");

            // When the start token is cancelled, StopAsync runs from the registration, and nothing
            // awaits its result.
            cancellationToken.Register(async () => await StopAsync());

            // Force initial config refresh.
            await _configurationManager.RefreshConfigurationAsync(cancellationToken, _logContext.Log).ConfigureAwait(false);
            
            if (_signalBusHostKernel == null)
            {
                // RemoveTopic becomes the kernel's callback; a later start reuses the existing
                // kernel.
                _signalBusHostKernel = _signalBusHostKernelFactory.Create(RemoveTopic);
            }
            // The kernel runs before the accept loop starts, so the first accepted provider
            // already finds a kernel for forwarding and namespace changes.
            await _signalBusHostKernel.StartAsync(cancellationToken);

            // The accept loop runs in the background, and StartAsync returns once it is launched.
            AcceptClientsAsync(cancellationToken).Forget();

            _logContext.Log.Information($"[Connection manager] started");
        }

        internal Task AcceptClientsAsync(CancellationToken cancellationToken)
        {
            // Loops until the token is cancelled. Other failures are logged and counted, and the
            // loop goes on to the next provider.
            return Task.Run(async () =>
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A cancelled wait here throws outside the try, which ends the loop task
                    // without a release.
                    await _semaphoreClientConnection.WaitAsync(cancellationToken).ConfigureAwait(false); // Sequential

                    try
                    {
                        (string topic, string connectionId) = await WaitForProviderConnectionRequest(cancellationToken);
                        MessageBrokerMetricStore.Instance.IncrementMetric("CAR", 1);

                        cancellationToken.ThrowIfCancellationRequested();
                        await EstablishConnections(cancellationToken, topic, connectionId);
                    }
                    catch (OperationCanceledException)
                    {
                        // An OperationCanceledException not caused by this token, for example the
                        // 15-second read timeout from the linked source, falls through. The loop
                        // then waits for the next provider without logging it.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logContext.Log.Error($"[Provider request] failed connecting {ex}");
                        MessageBrokerMetricStore.Instance.IncrementMetric("ECTC", 1);
                    }
                    finally
                    {
                        _semaphoreClientConnection.Release();
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Each request gets a new server pipe instance, disposed when this returns. The pipe
        /// carries only the request; the lasting connection comes from the client connection
        /// factory.
        /// </summary>
        internal async Task<(string topic, string connectionId)> WaitForProviderConnectionRequest(CancellationToken cancellationToken)
        {
            using INamedPipe listenStream = _namedPipeFactory.CreateServer(NamedPipeNames.MessageBrokerPipeName, CreatePipeSecurity());

            await listenStream.ConnectAsync(cancellationToken).ConfigureAwait(false);
            _logContext.Log.Information($"[Provider request] waiting for new request");

            if (!listenStream.IsConnected)
            {
                MessageBrokerMetricStore.Instance.IncrementMetric("ERRPNC", 1);
                throw new InvalidOperationException($"[Provider request] pipe not connected");
            }

            // Combines the caller's token with the 15-second timeout and is disposed when the
            // method ends.
            using var timeoutCTS = CreateTimeOutLinkedCts(cancellationToken);

            ProtocolMessage message = await listenStream.ReadMessageAsync(timeoutCTS.Token).ConfigureAwait(false);
            _logContext.Log.Information($"[Provider request] pipe established");
            if (message == null)
            {
                MessageBrokerMetricStore.Instance.IncrementMetric("ERRPM", 1);
                throw new InvalidOperationException($"[Provider request] failed reading message");
            }

            // Lowercasing makes "Orders" and "ORDERS" both "orders", so they share one cache entry
            // and one lock. A null Namespace throws here and is caught by the accept loop's
            // general handler.
            string topic = message.Namespace.ToLowerInvariant();
            string connectionId = message.MessageId;
            _logContext.Log.Information($"[Provider request] received Topic={topic} ConnectionId={connectionId}");

            return (topic, connectionId);
        }

        internal async Task EstablishConnections(CancellationToken cancellationToken, string topic, string connectionId)
        {
            // An existing valid connection for the topic wins; the newcomer is logged, counted and
            // dropped before any connection object is built.
            if (_clientConnectionCache.HasValidConnection(topic))
            {
                _logContext.Log.Error($"[Provider connection] exists for Topic={topic}");
                MessageBrokerMetricStore.Instance.IncrementMetric("CCAE", 1);
                return;
            }

            // Inbound provider messages go to OnClientMessageReceived. The callback removes the
            // topic's cloud namespace using the accept loop's token.
            IClientConnection clientConnection = _clientConnectionFactory.CreateClientConnection(
                topic,
                connectionId,
                OnClientMessageReceived,
                () => RemoveCloudConnection(topic, cancellationToken));

            bool isSuccess;
            // Starting under the topic lock keeps it from overlapping a cloud add or remove,
            // or a removal, for the same topic. A wait ended by cancellation took no lock to release.
            await _topicLocks.GetTopicSemaphore(topic).WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                _logContext.Log.Information($"[Provider connection] starting Topic={topic} ConnectionId={connectionId}");
                isSuccess = await clientConnection.StartAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // The lock is released before ConnectToCloudAsync, which takes the same
                // non-reentrant semaphore itself and would otherwise wait forever.
                _topicLocks.GetTopicSemaphore(topic).Release();
            }

            // The topic is added to the cloud only after a successful start and cache insert;
            // either failure disposes the new connection.
            if (isSuccess)
            {
                _logContext.Log.Information($"[Provider connection] started Topic={topic} ConnectionId={connectionId}");
                if (_clientConnectionCache.TryAddOrUpdate(topic, clientConnection))
                {
                    // Failures inside are logged rather than thrown, so the provider stays cached
                    // even when the namespace add fails.
                    await ConnectToCloudAsync(topic, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    _logContext.Log.Error($"[Provider connection] cache failed Topic={topic} ConnectionId={connectionId}");
                    clientConnection.Dispose();
                    MessageBrokerMetricStore.Instance.IncrementMetric("ECCC", 1);
                }
            }
            else
            {
                _logContext.Log.Error($"[Provider connection] start failed Topic={topic} ConnectionId={connectionId}");
                clientConnection.Dispose();
            }

        }

        /// <summary>
        /// The caller owns and disposes the result. If linking or CancelAfter throws, the partly
        /// built source is disposed before rethrowing.
        /// </summary>
        private static CancellationTokenSource CreateTimeOutLinkedCts(CancellationToken cancellationToken)
        {
            CancellationTokenSource timeoutCTS = null;
            try
            {
                timeoutCTS = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                timeoutCTS.CancelAfter(ConnectionTimeout);
                return timeoutCTS;
            }
            catch
            {
                timeoutCTS?.Dispose();
                throw;
            }
        }

        // Allow local authenticated users and disallow remote network access
        private static PipeSecurity CreatePipeSecurity()
        {
            // Pipe ACLs exist on Windows only; elsewhere the pipe is a Unix domain socket, which no remote host reaches.
            if (!OperatingSystem.IsWindows())
            {
                return null;
            }

            // Adds an allow rule for each configured SID, then a deny rule for the network SID.
            // Deny entries take precedence, so a remote caller is refused even when it also
            // matches an allowed SID.
            var pipeSecurity = new PipeSecurity();
            // Grant inbox provider SIDs permission to read/write from pipe
            foreach (string sid in Configuration.AllowProviderSids.All)
            {
                // A malformed SID string throws here, which fails the current request in the
                // accept loop.
                var securityIdentifier = new SecurityIdentifier(sid);
                pipeSecurity.AddAccessRule(new PipeAccessRule(securityIdentifier, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }

            // Deny remote network access
            pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.NetworkSid, null), PipeAccessRights.ReadWrite, AccessControlType.Deny));
            return pipeSecurity;
        }

        /// <summary>
        /// Tracking happens only after the kernel send completes without throwing.
        /// </summary>
        internal async Task OnClientMessageReceived(ProtocolMessage message)
        {
            await _signalBusHostKernel.SendAsync(message);
            MessageTracker.Instance.TrackResponse(message);
        }

        /// <summary>
        /// Locks are taken in the order topic lock, then cloud semaphore, the same order
        /// RemoveCloudConnection uses. Errors and cancellation are logged here and never reach the
        /// caller.
        /// </summary>
        internal async Task ConnectToCloudAsync(string topic, CancellationToken cancellationToken)
        {
            // A lock is released only once it was taken; a wait ended by cancellation took none.
            var topicLocked = false;
            try
            {
                await _topicLocks.GetTopicSemaphore(topic).WaitAsync(cancellationToken).ConfigureAwait(false); // Parallel, allow other topics to connect and wait 
                topicLocked = true;
                // If this wait is cancelled, the topic lock is already held, and the finally
                // releases it because topicLocked is set.
                await _semaphoreCloudConnection.WaitAsync(cancellationToken).ConfigureAwait(false); // Sequential, avoid concurrent connections race
                try
                {
                    _logContext.Log.Information($"[Cloud connection] adding Topic={topic}");
                    await _signalBusHostKernel.AddNamespace(topic, cancellationToken).ConfigureAwait(false);
                    _logContext.Log.Information($"[Cloud connection] added Topic={topic}");
                }
                finally
                {
                    _semaphoreCloudConnection.Release();
                }
            }
            catch (OperationCanceledException)
            {
                _logContext.Log.Information($"[Cloud connection] cancelled adding Topic={topic}");
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"[Cloud connection] failed adding Topic={topic} {ex.Message}");
                MessageBrokerMetricStore.Instance.IncrementMetric("ECTCC", 1);
            }
            finally
            {
                if (topicLocked)
                {
                    _topicLocks.GetTopicSemaphore(topic).Release();
                }
            }
        }

        /// <summary>
        /// Mirrors ConnectToCloudAsync. A client connection's callback uses the accept loop's
        /// token, while RemoveTopic uses None, so only a kernel failure ends that call early.
        /// </summary>
        internal async Task RemoveCloudConnection(string topic, CancellationToken cancellationToken)
        {
            var topicLocked = false;
            try
            {
                await _topicLocks.GetTopicSemaphore(topic).WaitAsync(cancellationToken).ConfigureAwait(false); // Parallel, allow other topics to connect and wait 
                topicLocked = true;
                await _semaphoreCloudConnection.WaitAsync(cancellationToken).ConfigureAwait(false); // Sequential, avoid concurrent connections race
                try
                {
                    _logContext.Log.Information($"[Cloud connection] removing Topic={topic}");
                    await _signalBusHostKernel.RemoveNamespace(topic, cancellationToken).ConfigureAwait(false);
                    _logContext.Log.Information($"[Cloud connection] removed Topic={topic}");
                }
                finally
                {
                    _semaphoreCloudConnection.Release();
                }
            }
            catch (OperationCanceledException)
            {
                _logContext.Log.Information($"[Cloud connection] removing cancelled Topic={topic}");
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"[Cloud connection] failed removing Topic={topic} {ex.Message}");
                MessageBrokerMetricStore.Instance.IncrementMetric("EDFC", 1);
            }
            finally
            {
                if (topicLocked)
                {
                    _topicLocks.GetTopicSemaphore(topic).Release();
                }
            }
        }

        /// <summary>
        /// Removes and disposes the cached connection under the topic lock, so it cannot interleave
        /// with a start for the same topic; an uncached topic is a no-op.
        /// </summary>
        internal async Task RemoveClientConnection(string topic)
        {
            try
            {
                await _topicLocks.GetTopicSemaphore(topic).WaitAsync().ConfigureAwait(false); // Parallel, allow other topics to connect and wait 
                    
                if (_clientConnectionCache.TryRemove(topic, out IClientConnection clientConnection))
                {
                    clientConnection.Dispose();
                    _logContext.Log.Information($"[Provider connection] removed Topic={topic} ConnectionId={clientConnection.ConnectionId}");
                }
            }
            finally
            {
                _topicLocks.GetTopicSemaphore(topic).Release();
            }
        }

        /// <summary>
        /// The namespace is removed first, then the provider. Each call takes and releases the
        /// topic lock itself, so they run one after the other rather than nested.
        /// </summary>
        internal async Task RemoveTopic(string topic)
        {
            await RemoveCloudConnection(topic, CancellationToken.None).ConfigureAwait(false);
            await RemoveClientConnection(topic).ConfigureAwait(false);
        }

        /// <summary>
        /// Does not cancel the accept loop; only the start token ends it. A TimeoutException from
        /// the 30-second kernel Stop is logged like any other failure.
        /// </summary>
        public async Task StopAsync()
        {
            _logContext.Log.Information($"[Connection manager] stopping");

            try
            {
                // Waiting here lets any in-flight namespace add or remove finish before the kernel
                // stops.
                await _semaphoreCloudConnection.WaitAsync().ConfigureAwait(false);
                _signalBusHostKernel?.Stop(TimeSpan.FromSeconds(StopTimeoutSeconds));
                _logContext.Log.Information($"[Connection manager] SignalBusHostKernel stopped");
            }
            catch (TimeoutException)
            {
                _logContext.Log.Error($"[Connection manager] SignalBusHostKernel stop timed out");
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"[Connection manager] SignalBusHostKernel stop failed {ex.Message}");
            }
            finally
            {
                _semaphoreCloudConnection.Release();
            }

            try
            {
                // This waits for any accept iteration in progress, including its cloud add, before
                // the cache is cleared.
                await _semaphoreClientConnection.WaitAsync().ConfigureAwait(false);
                _clientConnectionCache.Clear();
                _logContext.Log.Information($"[Connection manager] providers stopped");
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"[Connection manager] providers stop failed {ex.Message}");
            }
            finally
            {
                _semaphoreClientConnection.Release();
            }

            _logContext.Log.Information($"[Connection manager] stopped");
        }
    }
}

/*
 * Owns one signal bus connection to one geo. It creates the connection through the supplied
 * factory with a subscriber id fixed for the object's lifetime, opens it, and keeps that
 * subscriber's topics in sync through a messaging server client built for the geo URL. Start may
 * run once until Stop or Abort clears IsStarted. Stop closes and disposes; Abort tears down
 * immediately. When a reconnect completes, the last successfully synced topics are sent again.
 * Topic syncs use a retry policy configured for indefinite retries with exponential intervals from
 * 30 seconds to 5 minutes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent.Retry;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class MessagingGeoConnection : IDisposable
    {
        /// <summary>
        /// Replaced on every start. Abort and Dispose set it to null, while Stop disposes it but
        /// keeps the reference.
        /// </summary>
        private ISignalBusConnection _connection;
        /// <summary>
        /// Created once in the constructor, so restarts and reconnects reuse the same subscriber id
        /// for topic syncs.
        /// </summary>
        private readonly string _subscriberId;
        private readonly IMessagingServerClient _messagingServerClient;
        private readonly string _connectUrl;
        private readonly Func<string, string, string, ISignalBusConnection> _factory;
        private readonly ILogger _logger;

        /// <summary>
        /// Set only after a sync succeeds. The reconnect handler replays it.
        /// </summary>
        private string[] _topics;
        private readonly TimeSpan _topicUpdateRetryMinInterval = TimeSpan.FromSeconds(30);
        private readonly TimeSpan _topicUpdateRetryMaxInterval = TimeSpan.FromMinutes(5);

        public MessagingGeoConnection(IMessagingClientFactory messagingClientFactory, MessagingGeoConnectUrl messagingGeoConnectUrl, Func<string, string, string, ISignalBusConnection> connectionFactory, ILogger logger)
        {
            if (messagingGeoConnectUrl == null)
            {
                throw new ArgumentNullException(nameof(messagingGeoConnectUrl));
            }

            if (messagingClientFactory == null)
            {
                throw new ArgumentNullException(nameof(messagingClientFactory));
            }

            _subscriberId = MakeSubscriberId();
            _connectUrl = messagingGeoConnectUrl.MessagingConnectUrl ?? throw new ArgumentNullException(nameof(messagingGeoConnectUrl.MessagingConnectUrl));
            _factory = connectionFactory ?? throw new ArgumentNullException(nameof(connectionFactory));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            Geo = messagingGeoConnectUrl.Geo ?? throw new ArgumentNullException(nameof(messagingGeoConnectUrl.Geo));
            _messagingServerClient = messagingClientFactory.Create(messagingGeoConnectUrl);
        }

        public string Geo { get; }
        public bool IsStarted { get; private set; }
        public bool IsConnected
        {
            get
            {
                // Reads the field once, so a concurrent Abort that nulls it cannot slip in between
                // the null check and the state read.
                var connection = _connection;
                return connection != null && connection.TransportState == Client.Transport.TransportState.Connected;
            }
        }

        public async Task Start(CancellationToken cancellationToken)
        {
            try
            {
                if (IsStarted)
                {
                    throw new InvalidOperationException(Geo + " MessagingGeoConnection is already started.");
                }

                // Checked after the started test, so a started instance throws
                // InvalidOperationException even with a cancelled token.
                cancellationToken.ThrowIfCancellationRequested();

                await CreateAndStartConnection(_connectUrl, cancellationToken).ConfigureAwait(false);
                IsStarted = true;
                _logger.WriteInfo("MessagingGeoConnection.Start - Started messaging geo connection to {0} at address {1}", Geo, _connectUrl);
            }
            catch (OperationCanceledException)
            {
                // Cancellation aborts any partly opened connection, and IsStarted stays false.
                // Other exceptions propagate without aborting.
                _connection?.Abort();
                throw;
            }
        }

        public async Task Stop(CancellationToken cancelToken)
        {
            if (!IsStarted)
            {
                return;
            }

            // A cancelled token throws here, before any close, leaving the connection open and
            // IsStarted true.
            cancelToken.ThrowIfCancellationRequested();

            // Can be null while started if Dispose ran.
            if (_connection is null)
            {
                return;
            }

            try
            {
                await _connection.CloseAsync(cancelToken).ConfigureAwait(false);
                _logger.WriteInfo("MessagingGeoConnection.Stop - Stopped messaging geo connection to {0} at address {1}", Geo, _connectUrl);
            }
            catch (Exception)
            {
                // What can we do here? Depending on the implementation of the connection
                // we might attempt an HTTP request, which might throw an exception. However, since
                // we're about to release the object anyway, simply catching the exception here
                // will be enough.
                _connection.Abort();
            }
            finally
            {
                // Runs whether the close succeeded, threw, or was aborted. The disposed object
                // remains in the field until the next Start replaces it.
                _connection.Dispose();
                IsStarted = false;
            }
        }

        public void Abort()
        {
            // Calling Abort on an instance that was never started, or was already aborted, does
            // nothing.
            if (_connection is null)
            {
                return;
            }

            _connection.Abort();
            _connection.Dispose();
            _connection = null;
            IsStarted = false;

            _logger.WriteInfo("MessagingGeoConnection.Abort - Aborted messaging geo connection to {0} at address {1}", Geo, _connectUrl);
        }

        /// <summary>
        /// Leaves IsStarted unchanged. A later Start on a started instance still throws.
        /// </summary>
        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }

        private async Task CreateAndStartConnection(string connectionUri, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();

            // Arguments go to the factory in the order subscriber id, geo, URL.
            _connection = _factory(_subscriberId, Geo, connectionUri);

            // Subscribed before OpenAsync so no reconnect event is missed. Only Completed status
            // triggers a resync. The resync uses Start's token, so cancelling that token also
            // cancels later resyncs. Before any successful sync, the empty fallback only logs an
            // error.
            _connection.Reconnecting += async (_, reconnectEventArgs) =>
            {
                if (reconnectEventArgs.Status == ReconnectEventArgs.ReconnectStatus.Completed)
                {
                    _logger.WriteInfo(Geo + " reconnection complete.");
                    await UpdateTopics(_topics ?? Array.Empty<string>(), cancelToken);
                }
            };

            await _connection.OpenAsync(cancelToken).ConfigureAwait(false);
        }

        public async Task UpdateTopics(string[] topics, CancellationToken cancellationToken)
        {
            // An empty list means no server call, and _topics keeps its previous value.
            if (topics.Length == 0)
            {
                _logger.WriteError("MessagingGeoConnection.UpdateTopics - No Topics. Could not update topics for messaging geo connection: {0}", Geo);
                return;
            }

            // Task to update topics with retry and exponential backoff
            await UpdateTopics(topics, cancellationToken, _topicUpdateRetryMinInterval, _topicUpdateRetryMaxInterval);
        }

        public async Task SendAsync(ProtocolMessage message)
        {
            await _connection.SendAsync(message).ConfigureAwait(false);
        }

        public string GetSubscriberId() => _subscriberId;

        /// <summary>
        /// Each attempt sends the full list for this subscriber. The retry policy, driven by the
        /// transient-error detector, decides whether a thrown exception is retried.
        /// </summary>
        internal async Task UpdateTopics(string[] topics, CancellationToken cancellationToken, TimeSpan minInterval, TimeSpan maxInterval)
        {
            await Retry.OnTransient(new DefaultTransientErrorDetector())
                .Indefinitely()
                .IntervalOf(minInterval, maxInterval)
                .Exponential(
                    async cancel =>
                    {
                        // topic maintenance
                        _logger.WriteInfo("MessagingGeoConnection.UpdateTopics - Updating topics for messaging geo connection: {0}...", Geo);

                        var response = await _messagingServerClient.SyncTopics(new TopicSyncRequestModel
                        {
                            SubscriberId = _subscriberId,
                            Topics = topics
                        }, cancel);

                        var serverErrorOccurred = false;
                        // Errors maps each topic to its messages. Any entry, even one with no
                        // messages, fails the attempt.
                        foreach (var topicResponse in response.Errors)
                        {
                            serverErrorOccurred = true;

                            var operationTopic = topicResponse.Key;

                            foreach (var error in topicResponse.Value)
                            {
                                _logger.WriteError("MessagingGeoConnection.UpdateTopics - Error updating topic '{0}' for messaging geo connection '{1}'. Error: {2}", operationTopic, Geo, error);
                            }
                        }

                        if (serverErrorOccurred)
                        {
                            // Thrown only after every error has been logged, so each attempt
                            // reports all failing topics.
                            throw new MessagingGeoConnectionException("Messaging server failed to update topics for connection", Geo);
                        }

                        return;
                    }, cancellationToken)
                .ConfigureAwait(false);

            // Stored only once the retry loop returns, so reconnects replay a list the server
            // accepted.
            _topics = topics;

            _logger.WriteInfo("MessagingGeoConnection.UpdateTopics - Successfully updated topics for messaging geo connection: {0}, Topics={1}", Geo, FormatTopicsLogMessage(topics));
        }

        internal static string FormatTopicsLogMessage(string[] topics)
        {
            // Example: {"a","b"} gives "a,b", and an empty array gives "".
            return string.Join(",", topics);
        }

        /// <summary>
        /// Returns a new GUID string on every call, while the constructor reads it only once.
        /// </summary>
        internal string MakeSubscriberId() => Guid.NewGuid().ToString();
    }
}

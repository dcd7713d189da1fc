using Azure.Messaging.ServiceBus;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Cloud
{
    /// <summary>
    /// Utility class to establish and maintain the ServiceBusSender object used by CloudLogManager to send messages.
    /// Creates a ServiceBusSender object and looks to reconnect in the event of settings being updated.
    /// </summary>
    internal sealed class MessageSenderProvider
    {
        /* object for use with syncing access to _messageSender. */
        private readonly object _stateLock = new object();

        /* Internal state for MessageSender creation and updating*/
        private ServiceBusSender _messageSender;
        private readonly ILoggerSettings _settings;
        private readonly ILogContext _logContext;

        private readonly TimeSpan _pollingInterval;
        private CloudConnectionState _lastState;

        /// <summary>State of the connection.</summary>
        private enum ConnectionState
        {
            /// <summary>No connection. Will try to create one</summary>
            None = 0,

            /// <summary>Started to open a new connection</summary>
            Opening,

            /// <summary>Connected to the log listener</summary>
            Open,

            /// <summary>Error connecting to the log listener. Sleep for a retry interval before retrying</summary>
            Error
        }

        /// <summary>Client version of internal state</summary>
        private ConnectionState _state;

        public MessageSenderProvider(ILoggerSettings settings, ILogContext logContext, TimeSpan pollingInterval)
        {
            _settings = settings;
            _logContext = logContext;
            _pollingInterval = pollingInterval;
        }

        /// <summary>
        /// Polls the settings until cancelled. It waits the full interval while open, and one
        /// minute otherwise, so a failed connect is retried sooner.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellation)
        {
            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    await PollServiceBusStateAsync(cancellation).ConfigureAwait(false);

                    await Task.Delay(GetPollingInterval(), cancellation).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    _logContext.Log.Information("MessageSenderProvider.StartAsync - Canceled.");
                    break;
                }
                catch (Exception ex)
                {
                    // Any other error is logged, and polling goes on with the next interval.
                    _logContext.Log.Error("MessageSenderProvider.StartAsync - Received error: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Returns an established and open ServiceBusSender object or null if none is available.
        /// </summary>
        public ServiceBusSender Get()
        {
            // Need to acquire lock to read/write available connection. Don't want message pipe to be disposed underneath us
            lock (_stateLock)
            {
                if (_state == ConnectionState.Open)
                {
                    return _messageSender;
                }

                return null;
            }
        }

        /// <summary>
        /// Responsible for polling the Service Bus Connection String and Queue name from the settings.
        /// If any of this information has changed, or the previous connection attempt had issues, it will attempt to create a new SB connection.
        /// </summary>
        private async Task PollServiceBusStateAsync(CancellationToken cancellation)
        {
            // This is thrown outside the try below, so cancellation reaches StartAsync instead of
            // being logged as a reconnect error.
            cancellation.ThrowIfCancellationRequested();
            try
            {
                var connectionString = _settings.LogQueueConnectionString();
                var queueName = _settings.LogQueueName();

                var newState = new CloudConnectionState(connectionString, queueName);
                // The first poll always tries to connect, even when the settings are blank. After
                // that it reconnects only under the rules of ShouldReconnectServiceBusFor.
                if (_lastState == null || _lastState.ShouldReconnectServiceBusFor(newState))
                {
                    _logContext.Log.Information("MessageSenderProvider.PollServiceBusStateAsync - reconnecting ServiceBus connection.");
                    await BuildMessageSender(newState.ConnectionString, newState.QueueName).ConfigureAwait(false);
                    _logContext.Log.Information("MessageSenderProvider.PollServiceBusStateAsync - ServiceBus reconnected");
                }

                // The new state is stored even when no reconnect happened; this resets
                // ShouldReconnect, because the new instance starts with it false.
                _lastState = newState;
            }
            catch (Exception e)
            {
                _logContext.Log.Error("MessageSenderProvider.PollServiceBusStateAsync - Error reconnecting ServiceBus connection: {0}", e);

                // probably best to reconnect now to avoid any connection close issues
                if (_lastState != null)
                {
                    // Marks the stored state so the next poll reconnects if the settings are still
                    // enabled.
                    _lastState.ShouldReconnect = true;
                }
            }
        }

        /// <summary>
        /// Runs synchronously. Failures never throw: they leave the state as Error, so Get returns
        /// null.
        /// </summary>
        private Task BuildMessageSender(string connectionString, string queueName)
        {
            SetState(ConnectionState.Opening);

            try
            {
                _logContext.Log.Verbose("CloudLogManager: Attempting to connect to " + queueName + ".");
#pragma warning disable CA1416 // Platform compatibility.
                // Uses AMQP over WebSockets, so traffic goes over port 443.
                var sbOptions = new ServiceBusClientOptions
                {
                    TransportType = ServiceBusTransportType.AmqpWebSockets
                };
                var serviceBusClient = new ServiceBusClient(connectionString, sbOptions);
                // The previous client and sender are replaced without being disposed here.
                _messageSender = serviceBusClient.CreateSender(queueName);
#pragma warning restore CA1416

                // Open is set only after the sender is assigned, so Get never returns a sender
                // while the state is still Opening.
                SetState(ConnectionState.Open);
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("CloudLogManager : Error constructing the logger service bus information " + ex.Message);

                SetState(ConnectionState.Error);
            }

            return Task.CompletedTask;
        }

        private void SetState(ConnectionState state)
        {
            lock (_stateLock)
            {
                _state = state;
            }
        }

        private TimeSpan GetPollingInterval()
        {
            lock (_stateLock)
            {
                // An interval of one minute applies for Opening, None and Error.
                return _state == ConnectionState.Open ? _pollingInterval : TimeSpan.FromMinutes(1);
            }
        }

        private class CloudConnectionState
        {
            public CloudConnectionState(string connectionString, string queueName)
            {
                ConnectionString = connectionString;
                QueueName = queueName;

                // Enabled only when both the connection string and the queue name are non-empty.
                IsServiceBusEnabled = !string.IsNullOrEmpty(connectionString) && !string.IsNullOrEmpty(QueueName);
            }

            public string ConnectionString { get; }
            public string QueueName { get; }
            public bool IsServiceBusEnabled { get; }
            public bool ShouldReconnect { get; set; }

            /// <summary>
            /// The logic for determining whether to reconnect is as follows ...
            /// if current state is False and New State is True then return true .. i.e if previous state was not enabled and it needs to be enabled then reconnect
            /// if ShouldReconnect is True and New State is True then return true .. i.e if the current connection had issues and needs reconnection then reconnect
            /// if New State is True and has different connection info than the current state then return true (blank info on the new state is disregarded).
            /// </summary>
            public bool ShouldReconnectServiceBusFor(CloudConnectionState state)
            {
                if (!IsServiceBusEnabled && state.IsServiceBusEnabled)
                {
                    return true;
                }

                if (ShouldReconnect && state.IsServiceBusEnabled)
                {
                    return true;
                }

                // Changes are compared ignoring case, so changing only letter case does not
                // trigger a reconnect. A new state that is not enabled never triggers one.
                return HasConnectionChanged(state) && state.IsServiceBusEnabled;
            }

            private bool HasConnectionChanged(CloudConnectionState state)
            {
                return !string.Equals(ConnectionString, state.ConnectionString, StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(QueueName, state.QueueName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Transport;
using ProtoBuf;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// One connection to the signal bus over one transport. It sends the authentication and
    /// namespace headers on every connect attempt, turns each received frame into a protocol
    /// message for OnMessageReceived, and passes the transport's events on. State moves Created,
    /// Opening, Opened, then Closing and Closed; a connection is opened once.
    /// </summary>
    public abstract class SignalBusConnectionBase : ISignalBusConnection
    {
        /// <summary>
        /// Provider pipes are named after the connection id, so ids start at a random point in
        /// each process to keep the ids of two processes apart.
        /// </summary>
        private static int _lastConnectionId = new Random().Next(0, int.MaxValue / 2);

        private readonly object _stateLock = new object();
        private readonly ConnectionParameters _parameters;
        private readonly ISignalBusTransport _transport;
        private ClientState _state = ClientState.Created;

        protected SignalBusConnectionBase(ConnectionParameters parameters, ISignalBusTransportFactory signalBusTransportFactory = null)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            ConnectionId = Interlocked.Increment(ref _lastConnectionId);
            Namespaces = string.IsNullOrEmpty(parameters.Namespace)
                ? Array.Empty<string>()
                : new[] { parameters.Namespace };

            var factory = signalBusTransportFactory ?? new SignalBusWebSocketTransportFactory();
            _transport = factory.Create(parameters, ConnectionId, OnMessageReceived, OnTransportMessageReceived);
            _transport.Reconnecting += (_, args) => Reconnecting?.Invoke(this, args);
            _transport.Error += (_, args) => OnError(args.Exception);
            _transport.Closed += OnTransportClosed;
        }

        public IReadOnlyList<string> Namespaces { get; }

        public int ConnectionId { get; }

        public TransportState TransportState => _transport.State;

        public event EventHandler Opened;
        public event EventHandler Closed;
        public event EventHandler<ReconnectEventArgs> Reconnecting;
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Extra headers of the derived connection, sent after the authentication headers.
        /// </summary>
        protected virtual IDictionary<string, string> GetHeaders()
        {
            return new Dictionary<string, string>(0);
        }

        /// <summary>
        /// Called for every message received, in order; the next message is read once the task
        /// completes.
        /// </summary>
        protected abstract Task OnMessageReceived(ProtocolMessage request);

        protected virtual void OnError(Exception exception)
        {
            Error?.Invoke(this, new ErrorEventArgs(exception));
        }

        public async Task OpenAsync(CancellationToken cancellationToken)
        {
            lock (_stateLock)
            {
                if (_state != ClientState.Created)
                {
                    throw new InvalidOperationException("The connection has already been opened.");
                }

                _state = ClientState.Opening;
            }

            try
            {
                await _transport.ConnectAsync(CreateHeaders, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A transport whose first connect failed cannot connect again, so neither can
                // this connection; the owner makes a new one.
                lock (_stateLock)
                {
                    _state = ClientState.Closed;
                }

                throw;
            }

            lock (_stateLock)
            {
                if (_state == ClientState.Opening)
                {
                    _state = ClientState.Opened;
                }
            }

            ClientEventSource.Log.Activity("Connection opened.", ConnectionId);
            Opened?.Invoke(this, EventArgs.Empty);
        }

        public async Task CloseAsync(CancellationToken cancellationToken)
        {
            lock (_stateLock)
            {
                if (_state == ClientState.Closing || _state == ClientState.Closed)
                {
                    return;
                }

                _state = ClientState.Closing;
            }

            await _transport.CloseAsync(cancellationToken).ConfigureAwait(false);
        }

        public Task SendAsync(ProtocolMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            return _transport.SendMessage(message);
        }

        public void Abort()
        {
            lock (_stateLock)
            {
                _state = ClientState.Closing;
            }

            _transport.Abort();
        }

        /// <summary>
        /// A connection still open is aborted first; otherwise its transport would take the
        /// disposed socket for a dropped one and reconnect.
        /// </summary>
        public virtual void Dispose()
        {
            bool closed;
            lock (_stateLock)
            {
                closed = _state == ClientState.Closed;
            }

            if (!closed)
            {
                Abort();
            }

            _transport.Dispose();
        }

        /// <summary>
        /// Asked again on every connect and reconnect, so a rotating key signs each attempt anew.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> CreateHeaders()
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var authentication = _parameters.Authentication;
            if (authentication != null)
            {
                var authHeaders = string.IsNullOrEmpty(_parameters.Namespace)
                    ? authentication.CreateHeaders(_parameters.Address)
                    : authentication.CreateHeaders(_parameters.Address, _parameters.Namespace);
                Copy(authHeaders, headers);
            }

            if (_parameters is MultiplexingConnectionParameters multiplexing && !string.IsNullOrEmpty(multiplexing.SubscriberId))
            {
                headers[SignalBusHeaders.SubscriberId] = multiplexing.SubscriberId;
            }

            Copy(GetHeaders(), headers);
            return headers;
        }

        private static void Copy(IDictionary<string, string> source, IDictionary<string, string> target)
        {
            if (source == null)
            {
                return;
            }

            foreach (var header in source)
            {
                if (header.Value != null)
                {
                    target[header.Key] = header.Value;
                }
            }
        }

        private async Task OnTransportMessageReceived(WebSocketMessage message)
        {
            ProtocolMessage request;
            using (message)
            {
                request = Serializer.Deserialize<ProtocolMessage>(message.Payload);
            }

            ClientEventSource.Log.ConnectionMessageReceive(request.TransactionId);
            await OnMessageReceived(request).ConfigureAwait(false);
        }

        private void OnTransportClosed(object sender, EventArgs args)
        {
            lock (_stateLock)
            {
                _state = ClientState.Closed;
            }

            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}

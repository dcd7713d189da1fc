/*
 * Holds at most one connection for one named namespace, built by the supplied factory from the
 * namespace name and a URI. OpenAsync replaces any current connection by aborting and disposing it
 * before opening a new one. CloseAsync clears the field before closing, so later calls see no
 * connection, while Abort and Dispose tear it down at once. SendAsync, CloseAsync and Abort do
 * nothing when no connection is held.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.Agent.Retry;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    internal sealed class MessagingNamespace : IDisposable
    {
        /// <summary>
        /// Called with the namespace name and the connection URI; each OpenAsync call builds a
        /// fresh connection through it.
        /// </summary>
        private readonly Func<string, string, ISignalBusConnection> _connectionFactory;

        private ISignalBusConnection _connection;

        public MessagingNamespace(string namespaceName, Func<string, string, ISignalBusConnection> factory)
        {
            Namespace = namespaceName;
            _connectionFactory = factory;
        }

        public string Namespace { get; }

        public ISignalBusConnection Connection => _connection;

        public Task OpenAsync(string connectionUri, CancellationToken cancelToken)
        {
            if (_connection != null)
            {
                _connection.Abort();
                _connection.Dispose();
            }

            _connection = _connectionFactory(Namespace, connectionUri);
            return _connection.OpenAsync(cancelToken);
        }

        internal Task SendAsync(ProtocolMessage message)
        {
            // With no connection the message is dropped and an already completed task is returned.
            return _connection != null ? _connection.SendAsync(message) : Task.FromResult(false);
        }

        public Task CloseAsync(CancellationToken cancelToken)
        {
            if (_connection == null)
            {
                return Task.FromResult(false);
            }

            var connection = _connection;
            _connection = null;

            return CloseConnection(connection, cancelToken);
        }

        public void Abort()
        {
            if (_connection == null)
            {
                return;
            }

            _connection.Abort();
            _connection.Dispose();
            _connection = null;
        }

        /// <summary>
        /// Tries a graceful close; any exception, cancellation included, is swallowed and turned
        /// into an abort, and the connection is disposed in every case.
        /// </summary>
        private static async Task CloseConnection(ISignalBusConnection connection, CancellationToken cancelToken)
        {
            try
            {
                await connection.CloseAsync(cancelToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                connection.Abort();
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Disposes the connection without closing or aborting it first.
        /// </summary>
        public void Dispose()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}

/*
 * Builds signal bus host kernels wired to the broker's configuration, connection cache and
 * logging. Create reads the current credentials to build authentication and adapts the log context
 * to the kernel's logger. It also gives the kernel a factory that makes a pass-through connection
 * for each set of connection parameters. Each polling event of the kernel triggers a configuration
 * refresh, so later address lookups and new connections see updated settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.SignalBus.Galnozo;
using Obrotro.CloudServices.SignalBus.Galnozo.Auth;
using Obrotro.CloudServices.SignalBus.Galnozo.Logging;
using IConnectionAddressProvider = Obrotro.CloudServices.MessageBroker.Interfaces.IConnectionAddressProvider;

namespace Obrotro.CloudServices.MessageBroker.SignalBus
{
    /// <summary>
    /// A factory for <see cref="ISignalBusHostKernel2"/> instances.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SignalBusHostKernelFactory : ISignalBusHostKernelFactory
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly IClientConnectionCache _clientConnectionCache;
        private readonly ILogContext _logContext;
        private readonly IConnectionAddressProvider _connectionAddressProvider;

        public SignalBusHostKernelFactory(IConfigurationManager configurationManager, IClientConnectionCache clientConnectionCache, ILogContext logContext, IConnectionAddressProvider connectionAddressProvider = null)
        {
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _clientConnectionCache = clientConnectionCache ?? throw new ArgumentNullException(nameof(clientConnectionCache));
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            // Without an injected provider, the address comes from the configuration manager's
            // SignalBusUri.
            _connectionAddressProvider = connectionAddressProvider ?? new DefaultConnectionAddressProvider(_configurationManager);
        }

        public ISignalBusHostKernel2 Create(Func<string, System.Threading.Tasks.Task> onTopicNotFound)
        {
            // The credential strings are read once here, so a later refresh does not change this
            // kernel's authentication.
            var auth = new CwsSigningKeyParameters(_configurationManager.ServiceName, _configurationManager.EdgeServerId, _configurationManager.SigningKey);
            var authProvider = new CwsAuthentication(new CwsAuthCredentials(_configurationManager.CustomerId, auth));
            var logAdapter = new LoggerAdapter(
                (string msg, object[] args) => _logContext.Log.Information(msg, args),
                (string msg, object[] args) => _logContext.Log.Warning(msg, args),
                (string msg, object[] args) => _logContext.Log.Error(msg, args));

            // The address getter is passed as a delegate, so the kernel gets the address each time
            // it calls the delegate rather than receiving a fixed value. The polling interval, by
            // contrast, is read once, so a refreshed interval affects only kernels created
            // afterwards.
            var kernel = new SignalBusHostKernel2(
                _connectionAddressProvider.GetConnectionAddress,
                Array.Empty<string>(),
                authProvider,
                (parameters) =>
                {
                    var conn = new SignalBusPassThroughConnection(parameters, _clientConnectionCache, _configurationManager, onTopicNotFound, _logContext);
                    // These handlers log each reconnect, error and close with the topic and
                    // connection id. They capture the connection being built, so each log line
                    // names its own connection.
                    conn.Reconnecting += (_, args) => _logContext.Log.Information($"[Cloud connection] reconnecting Topic={parameters.Namespace} ConnectionId={conn.ConnectionId} Status={args.Status} Reason={args.Reason}");
                    conn.Error += (_, args) => _logContext.Log.Information($"[Cloud connection] error Topic={parameters.Namespace} ConnectionId={conn.ConnectionId} Exception={args.Exception}");
                    conn.Closed += (_, _) => _logContext.Log.Information($"[Cloud connection] closed Topic={parameters.Namespace} ConnectionId={conn.ConnectionId}");
                    return conn;
                },
                () => false,
                TimeSpan.FromMinutes(_configurationManager.ConnectUrlPollingIntervalMinutes),
                logAdapter);

            // Each polling event reloads the configuration without a cancellation token.
            kernel.Polling += async (_, _) =>
            {
                await _configurationManager
                    .RefreshConfigurationAsync(CancellationToken.None, _logContext.Log)
                    .ConfigureAwait(false);
            };

            return kernel;
        }
    }
}

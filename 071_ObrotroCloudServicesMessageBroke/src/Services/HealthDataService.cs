using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics;
using Obrotro.CloudServices.Diagnostics.Performance;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.MessageBroker.MessageHandler;
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.MessageBroker.Services;

/// <summary>
/// Implements the <see cref="IHealthDataService" /> interface.
/// </summary>
/// <seealso cref="Interfaces.IHealthDataService" />
public class HealthDataService : IHealthDataService, IDisposable
{
    private readonly NamedPipeClient _namedPipeClient;
    private readonly ILogger _logger;
    private readonly IConnectionManager _connectionManager;
    private readonly IConfigurationManager _configurationManager;
    private bool _disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="HealthDataService"/> class.
    /// </summary>
    public HealthDataService(ILogger logger, IConnectionManager connectionManager, IConfigurationManager configurationManager)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));

        // Add custom counter
        Counter<int> counter = new Counter<int>(CounterType.MessageCount.ToString(), samples => samples.Sum());
        // Registered on the process-wide PerformanceContext every time this service is
        // constructed; it reports the sum of its samples.
        PerformanceContext.Instance.AddCounter(counter);

        // Built in the constructor because the handlers need the logger, connection manager and
        // configuration supplied above.
        _namedPipeClient = CreateNamedPipeClient();
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the resources.
    /// </summary>
    /// <param name="disposing">The disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            _namedPipeClient?.Dispose();
        }

        _disposed = true;
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="HealthDataService"/> class.
    /// </summary>
    ~HealthDataService()
    {
        // Passes false, so the pipe client is disposed only by an explicit Dispose call.
        Dispose(false);
    }

    /// <summary>
    /// Starts the health data service.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void Start(CancellationToken cancellationToken)
    {
        // Stop gracefully when cancellation requested
        cancellationToken.Register(() => Stop());

        // Not awaited: Start returns at once and the pipe client keeps running in the background.
        _namedPipeClient?.StartAsync(cancellationToken).Forget();
    }

    /// <summary>
    /// Stops the health data service.
    /// </summary>
    public void Stop()
    {
        // Blocks until the pipe client stops. When reached through the cancellation callback, it
        // runs on the thread that cancelled.
        _namedPipeClient?.StopAsync().GetAwaiter().GetResult();
    }

    private NamedPipeClient CreateNamedPipeClient()
    {
        // The identity is fixed, so every instance reports under the same id and name.
        var providerIdentity = new ProviderIdentity("F0C52703-4E20-4CA4-9DB0-5E06158FC6DA", "MessageBroker_x64", null, null);

        // Each handler answers one kind of request arriving over the watchdog pipe.
        var messageHandlers = new List<IMessageHandler>
        {
            new DefaultPingMessageHandler(),
            new DefaultStartMaintenanceHandler(),
            new DefaultStopMaintenanceHandler(),
            new ConnectivityCheckMessageHandler(_logger, _connectionManager, providerIdentity, _configurationManager),
            new HealthDataMessageHandler(providerIdentity, _logger),
        };
        return new NamedPipeClient("AgentWatchDog", "MessageBroker", messageHandlers, _logger, 60);
    }
}

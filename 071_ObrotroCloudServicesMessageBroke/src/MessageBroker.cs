/*
 * Builds and runs a message broker host. The constructor creates one configuration manager, client
 * connection cache and set of topic locks, and passes them to the connection manager, the health
 * data service and a metric sender that sends once a minute. Start launches all three services
 * with one shared cancellation token, and Stop cancels that token and stops the metric sender. The
 * expected order is construct, Start, Stop, then Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.CustomMetrics;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.MessageBroker.Logging;
using Obrotro.CloudServices.MessageBroker.NamedPipe;
using Obrotro.CloudServices.MessageBroker.Services;
using Obrotro.CloudServices.MessageBroker.SignalBus;
using Obrotro.CloudServices.SignalBus.Client;
using ConfigurationManager = Obrotro.CloudServices.MessageBroker.Services.ConfigurationManager;

namespace Obrotro.CloudServices.MessageBroker
{
    [ExcludeFromCodeCoverage]
    // ReSharper disable once UnusedMember.Global
    internal class MessageBroker : IDisposable
    {
        public const string ProviderUpgradeCode = "F0C52703-4E20-4CA4-9DB0-5E06158FC6DA";
        public const string ProviderName = "MessageBroker_x64";
        private bool _disposed;

        private readonly TaskCompletionSource<bool> _stopServer = new TaskCompletionSource<bool>();
        private readonly CancellationTokenSource _serviceCancellationToken = new CancellationTokenSource();

        private readonly ILogContext _logContext;
        private readonly IConnectionManager _connectionManager;
        private readonly IHealthDataService _healthDataService;
        private readonly CustomMetricSender _customMetricSender;

        public MessageBroker(ILogContext logContext = null)
        {
            // A null log context falls back to an EventSourceLogContext, so the log context is
            // always set after construction.
            _logContext = logContext ?? new EventSourceLogContext();
            var configurationManager = new ConfigurationManager();
            var clientConnectionCache = new ClientConnectionCache();
            var signalBusHostKernelFactory = new SignalBusHostKernelFactory(configurationManager, clientConnectionCache, _logContext);
            var namedPipeConnectionFactory = new NamedPipeConnectionFactory(_logContext);
            var namedPipeFactory = new NamedPipeFactory();
            var topicLocks = new TopicLocks();

            _customMetricSender = new CustomMetricSender(TimeSpan.FromMinutes(1), _logContext.Log, MessageBrokerMetricStore.Instance);
            // Before each send, the count of active cached connections and the current message
            // statistics are added to the metric store, so every report includes them.
            _customMetricSender.OnBeforeMetricsSend += (_, _) =>
            {
                MessageBrokerMetricStore.Instance.IncrementMetric("CACC", clientConnectionCache.CountActive());
                MessageBrokerMetricStore.Instance.Add(MessageStatistics.Instance);
            };

            // Resetting after each send makes every one-minute report cover only its own interval.
            _customMetricSender.OnMetricsSent += (_, _) =>
            {
                MessageStatistics.Instance.Reset();
                MessageTracker.Instance.Reset();
            };

            _connectionManager = new ConnectionManager(signalBusHostKernelFactory, namedPipeConnectionFactory, clientConnectionCache, configurationManager, _logContext, namedPipeFactory, topicLocks);
            _healthDataService = new HealthDataService(_logContext.Log, _connectionManager, configurationManager);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once, so repeated Dispose calls are harmless.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _connectionManager?.Dispose();
                _healthDataService?.Dispose();
                // Once the token source is disposed here, a later Stop would throw
                // ObjectDisposedException from Cancel, so Stop must come before Dispose.
                _serviceCancellationToken.Dispose();
            }

            _disposed = true;
        }

        public void Start()
        {
            _logContext.Log.Information($"[Message broker] starting");

            // The returned tasks go to Forget instead of being awaited, so Start returns without
            // waiting for these services to finish.
            _customMetricSender.Start(_serviceCancellationToken.Token).Forget();
            _connectionManager.StartAsync(_serviceCancellationToken.Token).Forget();
            _healthDataService.Start(_serviceCancellationToken.Token);

            _logContext.Log.Information($"[Message broker] started");
        }

        public void Stop()
        {
            _logContext.Log.Information($"[Message broker] stopping");

            // Cancelling first signals shutdown to all three services started with this token.
            // SetResult throws if the source is already completed, so Stop can run only once.
            _serviceCancellationToken.Cancel();
            _stopServer.SetResult(true);
            _customMetricSender.Stop();

            _logContext.Log.Information($"[Message broker] stopped");
        }
    }
}

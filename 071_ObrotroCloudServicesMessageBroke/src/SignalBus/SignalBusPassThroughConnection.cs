/*
 * Forwards each message arriving from the signal bus to the local client connection registered for
 * the message's topic in the shared cache. A namespace containing "webrelay-agent" makes a
 * streaming connection, which sends a streaming-mode header and strips a "stream:" prefix from
 * incoming namespaces. Forwarding a message is bounded by the configured client message timeout. A
 * topic with no connected client is reported through the onTopicNotFound callback, and any failure
 * is logged, passed to OnError and counted instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using Obrotro.CloudServices.Diagnostics.Performance;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.MessageBroker.SignalBus
{
    [ExcludeFromCodeCoverage]
    public class SignalBusPassThroughConnection : SignalBusConnectionBase
    {
        private readonly IClientConnectionCache _clientConnectionCache;
        private readonly TimeSpan _timeout;
        private readonly ILogContext _logContext;
        private readonly Func<string, Task> _onTopicNotFound;
        /// <summary>
        /// This is fixed at construction from the connection's namespace and decides both the
        /// headers and the prefix handling.
        /// </summary>
        private readonly bool _isStreaming;

        public SignalBusPassThroughConnection(ConnectionParameters parameters, IClientConnectionCache clientConnectionCache, IConfigurationManager configurationManager, Func<string, Task> onTopicNotFound, ILogContext logContext)
            : base(parameters)
        {
            _clientConnectionCache = clientConnectionCache ?? throw new ArgumentNullException(nameof(clientConnectionCache));
            if (configurationManager == null)
            {
                throw new ArgumentNullException(nameof(configurationManager));
            }

            // The timeout is read once, so a later configuration refresh does not change it for
            // this connection; the default of 10 gives a 10-second send limit.
            _timeout = TimeSpan.FromSeconds(configurationManager.ClientMessageTimeoutSeconds);
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _onTopicNotFound = onTopicNotFound ?? throw new ArgumentNullException(nameof(onTopicNotFound));
            _logContext.Log.Information($"[Cloud connection] created Topic={parameters.Namespace} ConnectionId={ConnectionId}");
            _isStreaming = parameters.Namespace.Contains("webrelay-agent");
        }

        /// <summary>
        /// Non-streaming connections send an empty header set rather than null.
        /// </summary>
        protected override IDictionary<string, string> GetHeaders()
        {
            if (!_isStreaming)
            {
                return new Dictionary<string, string>();
            }

            return new Dictionary<string, string>
            {
                { SignalBusHeaders.StreamingMode, "true" },
            };
        }

        protected override async Task OnMessageReceived(ProtocolMessage request)
        {
            try
            {
                // A streaming connection receives the namespace as "stream:" and the topic; only
                // that literal prefix is removed.
                var topic = _isStreaming && request.Namespace != null && request.Namespace.StartsWith("stream:", StringComparison.Ordinal)
                    ? request.Namespace.Substring("stream:".Length)
                    : request.Namespace;

                // Null, empty or whitespace topics are logged and dropped with no callback or
                // metric. For example, a streaming namespace of exactly "stream:" leaves an empty
                // topic.
                if (string.IsNullOrWhiteSpace(topic))
                {
                    _logContext.Log.Error($"[Cloud connection] received without topic MessageId={request.MessageId} ConnectionId={ConnectionId}");
                    return;
                }

                // The count is taken before the lookup, so messages for unknown topics are
                // included in it.
                PerformanceContext.Instance.AddSample(CounterType.MessageCount.ToString(), 1);
                // TryGet succeeds only for a connected client, so a cached but disconnected
                // connection takes the not-found path.
                if (_clientConnectionCache.TryGet(topic, out var clientConnection))
                {
                    // This token cancels the send once _timeout has elapsed.
                    using (var timeoutCts = new CancellationTokenSource(_timeout))
                    {
                        using (_logContext.Transaction.Start(request.TransactionId))
                        {
                            _logContext.Log.Information($"[Cloud message] received Topic={topic} MessageId={request.MessageId} ConnectionId={ConnectionId}");
                            await clientConnection.SendAsync(request, timeoutCts.Token).ConfigureAwait(false);
                            _logContext.Log.Information($"[Cloud message] forwarded Topic={topic} MessageId={request.MessageId} ConnectionId={ConnectionId}");
                        }
                    }

                    // The request is tracked only after the send completes without throwing.
                    MessageTracker.Instance.TrackRequest(request);
                }
                else
                {
                    _logContext.Log.Error($"[Cloud connection] no provider connection Topic={topic} MessageId={request.MessageId} ConnectionId={ConnectionId}");
                    await _onTopicNotFound.Invoke(topic).ConfigureAwait(false);
                    MessageBrokerMetricStore.Instance.IncrementMetric("ENCFFN", 1);
                }
            }
            catch (Exception ex)
            {
                // This logs the raw namespace, which on a streaming connection still carries the
                // prefix.
                _logContext.Log.Error($"[Cloud connection] failed process message Topic={request.Namespace} MessageId={request.MessageId} ConnectionId={ConnectionId}");
                OnError(ex);
                MessageBrokerMetricStore.Instance.IncrementMetric("EFTPM", 1);
            }
        }
    }
}

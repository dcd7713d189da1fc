/*
 * Answers a connectivity check request by attaching one result about the messaging websocket link
 * to the incoming message. The result carries the provider's name and version, and uses the signal
 * bus URI from the configuration manager as its target. It reports success exactly when the
 * connection manager currently says it is connected. No connection attempt is made; the check only
 * reads state held elsewhere. Any ConnectivityCheckResults already on the message are replaced,
 * and the handler completes synchronously.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Handlers;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.MessageBroker.MessageHandler
{
    public class ConnectivityCheckMessageHandler : DefaultConnectivityCheckMessageHandler
    {
        private readonly ILogger _logger;
        private readonly IConnectionManager _connectionManager;
        private readonly IProviderIdentity _providerIdentity;
        private readonly IConfigurationManager _configurationManager;

        public ConnectivityCheckMessageHandler(
            ILogger logger,
            IConnectionManager connectionManager,
            IProviderIdentity providerIdentity,
            IConfigurationManager configurationManager)
        {
            // All four dependencies are required; a null one throws when the handler is built
            // rather than during a check.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _providerIdentity = providerIdentity ?? throw new ArgumentNullException(nameof(providerIdentity));
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
        }

        public override Task HandleMessage(Message message)
        {
            _logger.Information("Message broker Connectivity Check Started");

            message.ConnectivityCheckResults = new ConnectivityCheckResults
            {
                Results =
                {
                    new ConnectivityCheckResult
                        {
                            // A null name or version is sent as an empty string.
                            Provider = _providerIdentity.Name ?? string.Empty,
                            Version = _providerIdentity.Version ?? string.Empty,
                            Name = "Messaging",
                            Label = "Messaging websocket communication",
                            Target = _configurationManager.SignalBusUri,
                            IsSuccess = _connectionManager.IsConnected,
                            Description = "Querying signal host kernel connectivity",
                        }
                }
            };

            return Task.CompletedTask;
        }
    }
}

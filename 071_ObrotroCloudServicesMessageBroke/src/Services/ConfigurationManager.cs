/*
 * Holds the broker's settings as typed properties, filled from one agent configuration that every
 * refresh merges with values loaded from the agent foundation and registry sources.
 * RefreshConfigurationAsync waits for the loader, merges its result, then copies the known keys
 * into the properties. A key absent from the merged configuration leaves the previous value, or
 * the constructor default, in place. String properties stay null until a refresh supplies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.MessageBroker.Configuration;
using Obrotro.CloudServices.MessageBroker.Interfaces;

namespace Obrotro.CloudServices.MessageBroker.Services
{
    public class ConfigurationManager : IConfigurationManager
    {
        /// <summary>
        /// A single instance lives as long as this manager, and each refresh merges into it.
        /// </summary>
        private readonly AgentConfiguration _config = new AgentConfiguration();
        private ILogger _logger;

        public ConfigurationManager()
        {
            // These defaults apply until a refresh supplies the matching keys: a 10 s message
            // timeout, 5 min polling and 30 s of extra reconnect jitter.
            ClientMessageTimeoutSeconds = 10;
            ConnectUrlPollingIntervalMinutes = 5;
            ReconnectExtraJitterInSeconds = 30;
        }

        public async Task RefreshConfigurationAsync(CancellationToken cancellation, ILogger logger, IConfigurationLoader configurationLoader = null)
        {
            _logger = logger;
            var sources = new List<IConfigurationSource>
            {
                new AgentFoundationConfigurationSource(_logger),
                new RegistryConfigurationSource(),
            };

            // An injected loader replaces the default one, which is given both sources, the
            // required key list and a one-minute TimeSpan.
            var loader = configurationLoader ?? new ConfigurationLoader(sources, GetRequiredSettings(), TimeSpan.FromMinutes(1));

            var receivedConfig = await loader.Configure(cancellation).ConfigureAwait(false);
            // The loaded pairs are copied into a dictionary before merging, so duplicate keys in
            // the result would throw here.
            _config.Merge(receivedConfig.ToDictionary(k => k.Key, v => v.Value), true);
            UpdateProperties();
        }

        /// <summary>
        /// A setting is applied only when TryGetSetting finds it with the requested type, so a
        /// missing key leaves the property unchanged. The "agentId" key feeds EdgeServerId.
        /// </summary>
        private void UpdateProperties()
        {
            if (_config.TryGetSetting("auth.serviceName", out string serviceName))
            {
                ServiceName = serviceName;
            }
            if (_config.TryGetSetting("auth.signingKey", out string signingKey))
            {
                SigningKey = signingKey;
            }
            if (_config.TryGetSetting("agentId", out string edgeServerId))
            {
                EdgeServerId = edgeServerId;
            }
            if (_config.TryGetSetting("customer", out string customerId))
            {
                CustomerId = customerId;
            }
            if (_config.TryGetSetting("signalbus.address", out string signalBusUri))
            {
                SignalBusUri = signalBusUri;
            }
            if (_config.TryGetSetting("PollingIntervalInMinutes", out int pollingIntervalInMinutes))
            {
                ConnectUrlPollingIntervalMinutes = pollingIntervalInMinutes;
            }
            if (_config.TryGetSetting("messageBroker.websockettimeoutseconds", out int wsTimeoutSeconds))
            {
                ClientMessageTimeoutSeconds = wsTimeoutSeconds;
            }
            if (_config.TryGetSetting("ReconnectExtraJitterInSeconds", out int reconnectExtraJitterInSeconds))
            {
                ReconnectExtraJitterInSeconds = reconnectExtraJitterInSeconds;
            }
        }

        /// <summary>
        /// This list is passed to the default loader as its required settings.
        /// </summary>
        private static string[] GetRequiredSettings()
        {
            return new[]
            {
                "agentId",
                "customer",
                "auth.serviceName",
                "auth.signingKey",
                "PollingIntervalInMinutes",
                "ReconnectExtraJitterInSeconds",
                "messageBroker.websockettimeoutseconds",
                "messageBroker.receivebuffersizebytes",
                "signalbus.address",
            };
        }

        public string EdgeServerId { get; private set; }

        public string CustomerId { get; private set; }

        public string ServiceName { get; private set; }

        public string SigningKey { get; private set; }

        public string SignalBusUri { get; private set; }

        public int ClientMessageTimeoutSeconds { get; private set; }

        public int ConnectUrlPollingIntervalMinutes { get; private set; }

        public int ReconnectExtraJitterInSeconds { get; private set; }
    }
}

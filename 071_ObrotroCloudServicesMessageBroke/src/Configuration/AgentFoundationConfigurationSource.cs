/*
 * Gets the agent id, customer name, registered service name, signing key and signal bus connection
 * string from a cloud configuration object and merges the non-null ones into an
 * AgentConfiguration. Configure awaits ReadConfiguration, which returns an already finished task.
 * That task holds an empty map when cancellation was already requested, and otherwise the result
 * of ReadAgentFoundationConfiguration. Any exception while reading is logged as a warning, counted
 * in the message broker metric store and turned into an empty map, so the caller only sees that no
 * settings arrived. Dispose passes disposal on to the held cloud configuration.
 */
using Obrotro.CloudServices.Agent;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.MessageBroker.Configuration
{
    public class AgentFoundationConfigurationSource : IConfigurationSource, IDisposable
    {
        private readonly ILogger _logger;
        private readonly ICloudConfiguration _cloudConfiguration;

        public AgentFoundationConfigurationSource(ILogger logger)
        {
            _logger = logger;
            // Builds its own CloudConfiguration, passing null for both constructor arguments.
            _cloudConfiguration = new CloudConfiguration(null, null);
        }

        public AgentFoundationConfigurationSource(ICloudConfiguration cloudConfiguration, ILogger logger)
        {
            _cloudConfiguration = cloudConfiguration ?? throw new ArgumentNullException(nameof(cloudConfiguration));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task Configure(AgentConfiguration configuration, CancellationToken cancel)
        {
            var setConfig = await ReadConfiguration(cancel).ConfigureAwait(false);
            configuration.Merge(setConfig, false);
        }

        private Task<IDictionary<string, object>> ReadConfiguration(CancellationToken cancellation)
        {
            if (cancellation.IsCancellationRequested)
            {
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            }

            return Task.FromResult(ReadAgentFoundationConfiguration());
        }

        private IDictionary<string, object> ReadAgentFoundationConfiguration()
        {
            try
            {
                var edgeServerId = _cloudConfiguration.GetEdgeServerId();
                var customerName = _cloudConfiguration.GetCustomerName();
                var serviceName  = _cloudConfiguration.GetRegisteredServiceName();
                var signingKey   = _cloudConfiguration.GetSigningKey();
                var signalbusUrl = _cloudConfiguration.GetSignalBusConnectionString();

                // Null values are filtered out so a missing value adds no key at all; e.g. if only
                // the customer name is null, the result holds four keys.
                var setting = new Dictionary<string, object>
                {
                    { "agentId", edgeServerId },
                    { "customer", customerName },
                    { "auth.serviceName", serviceName },
                    { "auth.signingKey", signingKey },
                    { "signalbus.address", signalbusUrl }
                }.Where(a => a.Value != null);

                // Turns the filtered sequence into a new dictionary; the five keys are fixed,
                // distinct literals, so no duplicate-key exception can occur.
                return setting.ToDictionary(a => a.Key, a => a.Value);
            }
            catch (Exception ex)
            {
                _logger.Warning("Error reading from the agent foundation service: {0}", ex);
                // Each failed read adds one to the ERAWS metric.
                MessageBrokerMetricStore.Instance.IncrementMetric("ERAWS", 1);
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// The field is cast to IDisposable, so disposing throws InvalidCastException if the
        /// injected configuration does not implement it.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_cloudConfiguration).Dispose();
        }
    }
}

/*
 * Builds an AgentConfiguration by running every source over the same object, in list order, then
 * checking that each required setting is present. If any setting is missing, it waits the retry
 * interval and runs all sources again on that same object. This repeats until the settings are
 * complete or the wait is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Agent;
using Obrotro.CloudServices.MessageBroker.Interfaces;

namespace Obrotro.CloudServices.MessageBroker.Configuration
{
    public class ConfigurationLoader : IConfigurationLoader
    {
        private readonly IReadOnlyList<IConfigurationSource> _sources;
        private readonly IReadOnlyList<string> _requiredSettings;
        private readonly TimeSpan _retryInterval;

        public ConfigurationLoader(IReadOnlyList<IConfigurationSource> sources, IReadOnlyList<string> requiredSettings, TimeSpan retryInterval)
        {
            _sources = sources ?? throw new ArgumentNullException(nameof(sources));
            _requiredSettings = requiredSettings ?? throw new ArgumentNullException(nameof(requiredSettings));
            _retryInterval = retryInterval;
        }

        public async Task<AgentConfiguration> Configure(CancellationToken cancellation)
        {
            var config = new AgentConfiguration();
            while (true)
            {
                foreach (var source in _sources)
                {
                    // Checked before each source, so a cancellation stops the pass between sources
                    // and surfaces as an OperationCanceledException.
                    cancellation.ThrowIfCancellationRequested();
                    await source.Configure(config, cancellation).ConfigureAwait(false);
                }

                if (IsComplete(config))
                {
                    return config;
                }

                await Task.Delay(_retryInterval, cancellation).ConfigureAwait(false);
            }
        }

        private bool IsComplete(AgentConfiguration config)
        {
            // With an empty required list, All returns true, so the first pass always completes.
            return _requiredSettings.All(config.HasSetting);
        }
    }
}

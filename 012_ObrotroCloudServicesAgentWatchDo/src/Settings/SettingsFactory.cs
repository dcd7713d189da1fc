/*
 * Builds the watchdog settings object by pairing a new registry Settings instance with the given
 * client factory, log context, secure settings and configuration.
 */
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentWatchDog.Factories;

namespace Obrotro.CloudServices.AgentWatchDog.Settings
{
    //
    // Summary:
    //     The settings factory
    public static class SettingsFactory
    {
        //
        // Summary:
        //     Creates the watchdog settings from the local registry settings and the given
        //     dependencies.
        //
        // Returns:
        //     IAgentWatchDogSettings.
        public static IAgentWatchDogSettings CreateSettings(IServiceClientFactory serviceClientFactory, ISecureSettings secureSettings, ILogContext logContext, IConfiguration configuration, CancellationToken cancellation)
        {
            // A separate registry Settings object is created on every call and given the same log
            // context.
            Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings localSettings = new Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings(logContext);
            // AgentWatchDogSettings takes these dependencies in a different order from this
            // method's parameters.
            return new AgentWatchDogSettings(serviceClientFactory, logContext, localSettings, secureSettings, configuration);
        }
    }
}

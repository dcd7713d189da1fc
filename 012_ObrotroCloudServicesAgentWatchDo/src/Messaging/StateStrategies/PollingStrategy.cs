/*
 * Strategy for the polling state. It adds no behaviour of its own: it uses the base class's
 * request building and its response handling, which takes no action, and passes every dependency
 * to the base constructor.
 */
using System;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies
{
    internal sealed class PollingStrategy : StateStrategy
    {
        #region CONSTRUCTOR

        /// <summary>
        /// The base constructor runs first and validates every argument, including the string sid.
        /// </summary>
        public PollingStrategy(ILogContext logContext,
                               IAgentWatchDogSettings settings,
                               IPackageInstallationOrchestrator bundleInstallationManager,
                               IConfiguration configuration,
                               string sid,
                               IConfigurationService configurationService)
            : base(logContext, settings, bundleInstallationManager, configuration, sid, configurationService)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
        }

        #endregion
    }
}

/*
 * Picks the state strategy for a messaging event. All three strategies are built once in the
 * constructor and then shared, so every call for the same event returns the same instance. Any
 * state that instance holds therefore carries over from one call to the next. All three receive
 * the same settings, installer orchestrator, configuration, sid and configuration service. Only
 * ProcessingStrategy also gets the message handler factory.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Factories
{
    internal sealed class StrategyFactory : IStrategyFactory
    {
        private readonly DeletedStrategy _deletedStrategy;
        private readonly ProcessingStrategy _processingStrategy;
        private readonly PollingStrategy _pollingStrategy;

        /// <summary>
        /// The arguments are passed through to the strategies as they are; this constructor does no
        /// null checks of its own.
        /// </summary>
        public StrategyFactory(ILogContext logContext, IMessageHandlerFactory messageHandlerFactory, IAgentWatchDogSettings settings, IPackageInstallationOrchestrator packageInstallationOrchestrator, IConfiguration configuration, string sid, IConfigurationService configurationService)
        {
            _pollingStrategy = new PollingStrategy(logContext, settings, packageInstallationOrchestrator, configuration, sid, configurationService);
            _deletedStrategy = new DeletedStrategy(logContext, settings, packageInstallationOrchestrator, configuration, sid, configurationService);
            _processingStrategy = new ProcessingStrategy(logContext, messageHandlerFactory, settings, packageInstallationOrchestrator, configuration, sid, configurationService);
        }

        public StateStrategy CreateStateStrategy(MessagingEvent messagingEvent)
        {
            switch (messagingEvent)
            {
                case MessagingEvent.Deleted:
                    return _deletedStrategy;
                case MessagingEvent.MessageReceived:
                    return _processingStrategy;
                case MessagingEvent.Polling:
                    return _pollingStrategy;
                // Any other event value throws, so adding a MessagingEvent member also needs a
                // case here.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}

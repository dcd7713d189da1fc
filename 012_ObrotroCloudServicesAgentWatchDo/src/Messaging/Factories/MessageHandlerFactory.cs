/*
 * Maps a message type to a new handler object, passing each handler only the collaborators it uses
 * from the set injected at construction. Empty gets a handler that needs only the log context,
 * Reboot and Configuration get their own handlers, and Upgrade and Outdated share one handler
 * type. A fresh handler is built on every call, so no handler object is reused between messages
 * through this factory. Any other type throws NotImplementedException.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Handlers;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Factories
{
    internal sealed class MessageHandlerFactory : IMessageHandlerFactory
    {
        private readonly ILogContext _logContext;
        private readonly IRestartManager _restartManager;
        private readonly IAgentWatchDogSettings _settings;
        private readonly IUpgradeManager _upgradeManager;
        private readonly IRegistryConfiguration _registryConfiguration;
        private readonly IConfiguration _configuration;
        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// Every dependency is checked once here, so CreateMessageProcessor can pass them on
        /// without further checks; a null argument fails construction at once rather than later,
        /// when a message of that type arrives.
        /// </summary>
        public MessageHandlerFactory(ILogContext logContext, IRestartManager restartManager, IAgentWatchDogSettings settings, IUpgradeManager upgradeManager, IRegistryConfiguration registryConfiguration, IConfiguration configuration, IConfigurationService configurationService)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _restartManager = restartManager ?? throw new ArgumentNullException(nameof(restartManager));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _upgradeManager = upgradeManager ?? throw new ArgumentNullException(nameof(upgradeManager));
            _registryConfiguration = registryConfiguration ?? throw new ArgumentException(nameof(registryConfiguration));
            _configuration = configuration ?? throw new ArgumentException(nameof(configuration));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        }

        public IMessageHandler CreateMessageProcessor(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Empty:
                    return new EmptyMessageHandler(_logContext);
                case MessageType.Reboot:
                    return new RebootMessageHandler(_logContext, _restartManager, _settings, _configuration, _configurationService);
                // Outdated falls through to the Upgrade case, so both message types are handled by
                // UpgradeMessageHandler with the same upgrade manager.
                case MessageType.Upgrade:
                case MessageType.Outdated:
                    return new UpgradeMessageHandler(_logContext, _upgradeManager);
                case MessageType.Configuration:
                    return new ConfigurationMessageHandler(_logContext, _registryConfiguration,  _configurationService);
                // Message types not listed above throw instead of being ignored, and this includes
                // any value added to MessageType later, so a caller must expect the exception for
                // unknown types.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}

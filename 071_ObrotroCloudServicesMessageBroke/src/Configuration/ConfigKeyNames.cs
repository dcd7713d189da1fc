/*
 * Holds the string keys used to look up agent, authentication, signal bus and message broker
 * settings. Some keys have a dotted section prefix and others are bare names, so use these
 * constants rather than retyping the keys.
 */
namespace Obrotro.CloudServices.MessageBroker.Configuration
{
    public static class ConfigKeyNames
    {
        public const string AgentId = "agentId";
        public const string Customer = "customer";
        public const string ServiceName = "auth.serviceName";
        public const string SigningKey = "auth.signingKey";
        public const string SignalBusUri = "signalbus.address";
        public const string PollingIntervalInMinutes = "PollingIntervalInMinutes";
        public const string ReconnectExtraJitterInSeconds = "ReconnectExtraJitterInSeconds";
        /// <summary>
        /// The key name alone gives the unit: seconds here, and bytes for the buffer size below.
        /// </summary>
        public const string MessageBrokerWebsocketTimeoutSeconds = "messageBroker.websockettimeoutseconds";
        public const string MessageBrokerReceiveBufferSizeBytes = "messageBroker.receivebuffersizebytes";
    }
}

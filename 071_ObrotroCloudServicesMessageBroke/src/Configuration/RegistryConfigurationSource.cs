/*
 * Reads four message broker tuning values from a fixed local machine registry subkey and sets each
 * one on the AgentConfiguration. It falls back to a built-in default when the key or value is
 * missing or unusable. Configure opens the root and the subkey, then calls AddWithDefault for each
 * value. That helper gets the value from GetRegistryValue and always writes it with Set, so all
 * four settings are present after every call. The work runs synchronously and returns a completed
 * task; the cancellation token is not consulted.
 */
using Obrotro.CloudServices.Agent;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.MessageBroker.Configuration
{
    public class RegistryConfigurationSource : IConfigurationSource
    {
        // We read the below registry values to configure the message broker
        private const string RegistryPath = @"SOFTWARE\Obrotro\CloudServices\MessageBroker";
        private const string PollingIntervalInMinutes = nameof(PollingIntervalInMinutes);
        private const string ReconnectExtraJitterInSeconds = nameof(ReconnectExtraJitterInSeconds);
        private const string MessageBrokerWebsocketTimeoutSeconds = "messageBroker.websockettimeoutseconds";
        private const string MessageBrokerReceiveBufferSizeBytes = "messageBroker.receivebuffersizebytes";

        private readonly IRegistry _registry;

        public RegistryConfigurationSource(IRegistry registry = null)
        {
            _registry = registry ?? new RegistryWrap();
        }

        public Task Configure(AgentConfiguration configuration, CancellationToken cancel)
        {
            // Both keys are disposed when the block ends. A null subkey is handled in
            // GetRegistryValue, which then falls back to the defaults.
            using (var machineKey = _registry.LocalMachine)
            using (var messageBrokerKey = machineKey.OpenSubKey(RegistryPath))
            {
                // In each call the configuration key equals the registry value name. The defaults
                // are 5 minutes, 60 seconds, 10 seconds and 8192 bytes.
                AddWithDefault(configuration, PollingIntervalInMinutes, PollingIntervalInMinutes, 5, messageBrokerKey);
                AddWithDefault(configuration, ReconnectExtraJitterInSeconds, ReconnectExtraJitterInSeconds, 60, messageBrokerKey);
                AddWithDefault(configuration, MessageBrokerWebsocketTimeoutSeconds, MessageBrokerWebsocketTimeoutSeconds, 10, messageBrokerKey);
                AddWithDefault(configuration, MessageBrokerReceiveBufferSizeBytes, MessageBrokerReceiveBufferSizeBytes, 8192, messageBrokerKey);
                return Task.CompletedTask;
            }
        }

        [SuppressMessage("Maintainability", "CA1508:Avoid dead conditional code", Justification = "This is reachable as we don't control the input we read from registry")]
        private static void AddWithDefault<T>(AgentConfiguration configuration, string configKey, string registryPropertyName, T defaultValue, IRegistryKey key)
        {
            var value = GetRegistryValue(key, registryPropertyName, defaultValue);
            configuration.Set(configKey, value);
        }

        private static T GetRegistryValue<T>(IRegistryKey key, string propertyName, T defaultValue)
        {
            // Starts as the default, so any exception, including a failed cast, leaves the default
            // as the result.
            var valueObject = defaultValue;
            try
            {
                // Without a key, the raw value is null.
                var configValue = key != null ? key.GetValue(propertyName, defaultValue) : null;

                // For bool, Convert.ToBoolean turns a null raw value into false, so a missing key
                // gives false even when the default is true.
                if (typeof(T) == typeof(bool)) // Assumes no other datatype lookup needed from registry
                {
                    // Handle any null input
                    return (T)(object)Convert.ToBoolean(configValue);
                }

                if (configValue != null)
                {
                    // This is a direct unboxing cast. A stored value of another type, such as the
                    // string "5" where T is int, throws; the exception is swallowed and the
                    // default is kept.
                    valueObject = (T)configValue;
                }
            }
            catch
            {
            }

            return valueObject;
        }
    }
}

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Common;

namespace Obrotro.CloudServices.AgentSystem.Logging.Etw
{
    /// <summary>
    /// Builds the configuration of the agent system's local log from the logging settings.
    /// </summary>
    public class EtwLogConfigurationFactory
    {
        private readonly ILoggingSettings _settings;
        private readonly ILogContext _logContext;

        public EtwLogConfigurationFactory(ILoggingSettings settings, ILogContext logContext)
        {
            _settings = settings;
            _logContext = logContext;
        }

        /// <summary>
        /// The provider log file of the agent system beneath the plugin log folder, the file EventSourceLogManager
        /// writes and the agent logger collects.
        /// </summary>
        public IEtwLogConfiguration CreateLocalRollingLogFileConfiguration()
        {
            var configuration = new EtwLogConfiguration
            {
                FilePath = LogFormatting.GetProviderLogFilePath(EventSourceLogManager.ApplicationProviderName, _settings.RegistrySettings.PluginLogFileLocation)
            };

            _logContext.Log.Information($"EtwLogConfigurationFactory : Local log file is {configuration.FilePath}");
            return configuration;
        }
    }
}

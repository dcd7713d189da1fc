using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentLogger.Common.Plugin;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    /// <summary>
    /// Formats plugin log messages by expanding the metadata placeholder into a machine and
    /// deployment header.
    /// </summary>
    public class PluginLogFormatter : IPluginLogFormatter
    {
        private readonly ILoggerSettings _settings;
        private readonly IRegistry _registry;

        /// <summary>
        /// Creates a new instance of <see cref="PluginLogFormatter"/> with logger settings.
        /// </summary>
        /// <param name="settings">Logger settings required to format the metadata item i.e. <see cref="GenerateLogHeader(ILoggerSettings)"/></param>
        public PluginLogFormatter(ILoggerSettings settings)
        {
            _settings = settings;
            // The registry wrapper is created here rather than injected, so the version lookups in
            // the header always read the real registry.
            _registry = new RegistryWrap();
        }

        /// <inheritdoc />
        public string FormatLog(string logMessage, string logDate, string logFileName, ulong lineNumber)
        {
            // The header is rebuilt on every call, so three registry reads run for each message
            // even when the placeholder is absent. Every occurrence of the placeholder is
            // replaced, and the match is case-sensitive.
            return logMessage.Replace("%#Metadataitem#%", GenerateLogHeader(_settings));
        }

        /// <inheritdoc />
        public string LogEndTag => "%#End#%";

        /// <summary>
        /// Generates the metadata item which gets inserted at the beginning of any log file generated.
        /// </summary>
        /// <param name="headerSettings">Settings required to fetch the information to be included in the metadata item.</param>
        /// <returns>
        /// Metadata Item i.e.
        /// EdgeServerId={EdgeServerId} MachineName={Fqdn} MachineIP={Ip} ResourceLocationId={ResourceLocationId}
        /// CustomerId={CustomerId} BootstrapperVersion={BootstrapperVersion} ComponentsVersion={ComponentsVersion} PrerequisitesVersion={PrerequisitesVersion} 
        /// </returns>
        private string GenerateLogHeader(ILoggerSettings headerSettings)
        {
            // CustomerId is filled from CustomerName, not from a separate id setting. Each line
            // ends with a trailing space, so the two parts join without extra padding.
            return $"EdgeServerId={headerSettings.RegistrySettings.EdgeServerId} MachineName={headerSettings.Fqdn} MachineIP={headerSettings.Ip} ResourceLocationId={headerSettings.RegistrySettings.ResourceLocationId} CustomerId={headerSettings.RegistrySettings.CustomerName} " +
                $"BootstrapperVersion={RegistryHelper.GetInstalledVersion("{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}", _registry)} ComponentsVersion={RegistryHelper.GetInstalledVersion("{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}", _registry)} PrerequisitesVersion={RegistryHelper.GetInstalledVersion("{FAF41F87-FC6C-4EA8-A50E-5811BAB9198A}", _registry)} ";
        }
    }
}

using System.ServiceModel;
using System.ServiceModel.Description;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// Handles reading configuration settings from the gateway
    /// </summary>
    public class ConfigurationSettingsProxy : ClientBase<IConfigurationSettings>
    {
        /// <summary>
        /// Creates a new ConfigurationSettingsProxy
        /// </summary>
        public ConfigurationSettingsProxy() : base(new ServiceEndpoint(ContractDescription.GetContract(typeof(IConfigurationSettings)), new NetNamedPipeBinding(), new EndpointAddress(@"net.pipe://localhost/Gateway/ConfigurationSettings")))
        {
        }
        
        /// <summary>
        /// Gets a configuration value by name.
        /// </summary>
        /// <param name="settingName">The name of the configuration value.</param>
        /// <returns>A string value representing the configuration setting if it exists; otherwise <c>null</c>.</returns>
        public string GetSetting(string settingName)
        {
            // Each call goes over the local named pipe to the gateway endpoint.
            return Channel.GetSetting(settingName);
        }
    }
}

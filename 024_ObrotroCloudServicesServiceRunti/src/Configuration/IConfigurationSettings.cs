using System.ServiceModel;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// Interface for configuration settings on which the SDK relies
    /// Applications can factory a class from this IF to the SDK
    /// </summary>
    [ServiceContract]
    public interface IConfigurationSettings
    {
        /// <summary>Gets the specified setting value</summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <returns>Value of the setting.</returns>
        [OperationContract]
        string GetSetting(string settingName);
    }
}

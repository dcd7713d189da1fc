// Stand-in for Microsoft.Azure.CloudConfigurationManager (Microsoft.WindowsAzure.ConfigurationManager, not served on
// NuGet): a setting is read from the role environment when one is available and defines it, else from the process's
// app settings, which here are its environment variables (the variable named as the setting, dots included).
using System;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Microsoft.Azure
{
    public static class CloudConfigurationManager
    {
        public static string GetSetting(string name)
        {
            if (RoleEnvironment.IsAvailable)
            {
                try
                {
                    return RoleEnvironment.GetConfigurationSettingValue(name);
                }
                catch (RoleEnvironmentException)
                {
                    // not defined for the role: fall back to the app settings
                }
            }

            return Environment.GetEnvironmentVariable(name);
        }
    }
}

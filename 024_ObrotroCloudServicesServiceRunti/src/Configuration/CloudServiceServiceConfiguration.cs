using System;
using System.Collections.Concurrent;

using Microsoft.Azure;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// Handles reading configuration settings when running in the Azure cloud.
    /// </summary>
    public sealed class CloudServiceServiceConfiguration : IServiceConfiguration
    {
        /// <summary>
        /// We can't modify the cache while config is changing
        /// </summary>
        private static bool ConfigIsChanging { get; set; }

        /// <summary>
        /// Keyed by setting name; cleared when the role configuration changes.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> SettingsCache = new ConcurrentDictionary<string, string>();
    
        /// <summary>
        /// Change handlers are registered only when running in a role environment, so the cache is
        /// never cleared otherwise.
        /// </summary>
        static CloudServiceServiceConfiguration()
        {
            if (RoleEnvironment.IsAvailable)
            {
                RoleEnvironment.Changing += RoleEnvironmentOnChanging;
                RoleEnvironment.Changed += RoleEnvironmentOnChanged;
            }
        }

        /// <summary>
        /// Gets a configuration value by name from the given configuration section
        /// </summary>
        /// <param name="name">The name of the configuration value.</param>
        /// <param name="configurationSection">Name of the configuration section</param>
        /// <returns>A string value representing the configuration setting if it exists; otherwise <c>null</c>.</returns>
        public string GetSetting(string name, string configurationSection = null)
        {
            // While configuration is changing the cache is bypassed so stale values are not
            // stored.
            if (!ConfigIsChanging && RoleEnvironment.IsAvailable)
            {
                // A null from the role environment is also cached, so later reads of that name go
                // straight to CloudConfigurationManager.
                var value = SettingsCache.GetOrAdd(name, GetAzureRoleEnvSetting);
                if (value != null)
                {
                    return value;
                }
            }

            // Also reached when the role value is null, so app settings act as the fallback.
            return CloudConfigurationManager.GetSetting(name);
        }

        /// <summary>
        /// Get a per instance setting value or null
        /// </summary>
        /// <param name="configurationSettingName">The name of the setting.</param>
        /// <returns>The setting value, or null when the role environment cannot provide it.</returns>
        private static string GetAzureRoleEnvSetting(string configurationSettingName)
        {
            try
            {
                return RoleEnvironment.GetConfigurationSettingValue(configurationSettingName);
            }
            catch (RoleEnvironmentException) // do not fail when accessing settings from thread which is not from Azure role
            {
                // Returning null lets GetSetting fall back instead of failing on threads outside
                // the role.
                return null;
            }
        }

        private static void RoleEnvironmentOnChanging(object sender, RoleEnvironmentChangingEventArgs e)
        {
            ConfigIsChanging = true;
        }

        private static void RoleEnvironmentOnChanged(object sender, RoleEnvironmentChangedEventArgs e)
        {
            // The cache is cleared before the flag is lowered so reads resume only against fresh
            // values.
            SettingsCache.Clear();
            ConfigIsChanging = false;
        }

        /// <summary>
        /// Gets max throttle requests allowed for this role
        /// </summary>
        /// <returns>The configured value, Int64.MaxValue if the key didn't exist or was invalid.</returns>
        public long GetThrottleMaxRequests()
        {
            long val;
            // Missing, non-numeric or negative values all mean no limit.
            if (!long.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.MaxRequests"), out val) || val < 0)
            {
                return Int64.MaxValue;
            }

            return val;
        }

        /// <summary>
        /// Gets max throttle requests allowed for this role
        /// </summary>
        /// <returns>The configured value, Int64.MaxValue if the key didn't exist or was invalid.</returns>
        public long GetServicesThrottleMaxRequests()
        {
            long val;
            // Missing, non-numeric or negative values all mean no limit.
            if (!long.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.Services.MaxRequests"), out val) || val < 0)
            {
                return Int64.MaxValue;
            }

            return val;
        }

        /// <summary>
        /// Gets max throttle requests allowed for this role
        /// </summary>
        /// <returns>The configured value, Int64.MaxValue if the key didn't exist or was invalid.</returns>
        public long GetServiceProfilesThrottleMaxRequests()
        {
            long val;
            // Missing, non-numeric or negative values all mean no limit.
            if (!long.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.ServiceProfiles.MaxRequests"), out val) || val < 0)
            {
                return Int64.MaxValue;
            }

            return val;
        }

        /// <summary>
        /// Gets throttle timespan for this role
        /// </summary>
        /// <returns>The configured value, TimeSpan.Zero if the key didn't exist.</returns>
        public TimeSpan GetThrottleTimeSpan()
        {
            TimeSpan val;
            // Missing, unparsable or negative spans give zero.
            if (!TimeSpan.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.Timespan"), out val) || val < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            return val;
        }

        /// <summary>
        /// Gets throttle cache memory limit in megabytes for this role
        /// </summary>
        /// <returns>The configured value, 0 if the key didn't exist.</returns>
        public int GetThrottleCacheMemoryLimitMegabytes()
        {
            int val;

            // Missing, non-numeric or negative values give 0.
            if (!int.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.CacheMemoryLimitMegabytes"), out val) || val < 0)
            {
                return 0;
            }

            return val;
        }

        /// <summary>
        /// Gets throttle physical memory limit percentage in for this role
        /// </summary>
        /// <returns>The configured value, 0 if the key didn't exist.</returns>
        public int GetThrottlePhysicalMemoryLimitPercentage()
        {
            int val;
            // Missing, non-numeric or negative values give 0.
            if (!int.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.PhysicalMemoryLimitPercentage"), out val) || val < 0)
            {
                return 0;
            }

            return val;
        }

        /// <summary>
        /// Gets the Throttle Polling Interval from the config
        /// </summary>
        /// <returns>The configured value, 2 minutes if the key didn't exist.</returns>
        public TimeSpan GetThrottlePollingInterval()
        {
            TimeSpan val;
            //default 2 mins
            if (!TimeSpan.TryParse(GetSetting("Obrotro.WorkspaceServices.Throttling.PollingInterval"), out val) || val < TimeSpan.Zero)
            {
                // Missing, unparsable or negative values give two minutes; zero is kept.
                return TimeSpan.FromMinutes(2);
            }

            return val;
        }

        /// <summary>
        /// Gets the ServiceName from the config
        /// </summary>
        /// <returns>The configured value, null if the key didn't exist.</returns>
        public string GetServiceName()
        {
            return GetSetting("Obrotro.WorkspaceServices.ServiceName");
        }
    }
}

using System;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.WindowsInstaller.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.Settings
{
    using UriBuilder = System.UriBuilder;

    //
    // Summary:
    //     Exposes configuration settings
    public sealed class Configuration : IConfiguration, IWindowsInstallerSettings
    {
        private readonly IRegistry _registry;
        /// <summary>
        /// A null registry is stored as given and passed to every RegistryHelper call, which then
        /// decides which registry source to read.
        /// </summary>
        public Configuration(IRegistry registry = null)
        {
            _registry = registry;
        }

        //
        // Summary:
        //     Gets the installed version of the product's base component
        public string EdgeServiceVersion => RegistryHelper.GetInstalledVersion("{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}", _registry);

        //
        // Summary:
        //     Gets the installed version of the product's additional components
        public string EdgeServiceComponentsVersion => RegistryHelper.GetInstalledVersion("{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}", _registry);

        //
        // Summary:
        //     Gets the installed version of the prerequisites component
        public string EdgeServicePrerequisitesVersion => RegistryHelper.GetInstalledVersion("{FAF41F87-FC6C-4EA8-A50E-5811BAB9198A}", _registry);

        //
        // Summary:
        //     Gets a version identifying AgentWatchDog's release
        public string AgentWatchDogVersion => RegistryHelper.GetAgentWatchDogVersion(_registry);

        //
        // Summary:
        //     Gets a value indicating whether new auto-upgrade mechanism is disabled.
        public bool NewUpgradeDisabled => RegistryHelper.NewUpgradeDisabled(_registry);

        //
        // Summary:
        //     Gets a value indicating whether there should be support for LHC mode maintenance.
        public bool SupportLhcModeMaintenance => RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "SupportLhcModeMaintenance", 1, _registry) == 1;

        //
        // Summary:
        //     Gets a value indicating whether new download/install mechanism is disabled.
        public bool NewDownloadDisabled => RegistryHelper.NewDownloadDisabled(_registry);

        //
        // Summary:
        //     Gets a value indicating whether version compare is disabled for installers.
        public bool DisableVersionCompare => RegistryHelper.DisableVersionCompare(_registry);

        //
        // Summary:
        //     Gets the bits minimum retry delay in seconds for BITS jobs.
        public uint BitsMinimumRetryDelayInSeconds => (uint)RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "BitsMinimumRetryDelayInSeconds", 15, _registry);

        //
        // Summary:
        //     Gets the number of providers registered for health checks.
        public uint ProvidersRegisteredForHealthChecksCount => (uint)RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "ProvidersRegisteredForHealthChecksCount", 4, _registry);

        //
        // Summary:
        //     Gets the number of seconds of no progress before timing out a BITS job
        public uint BitsNoProgressTimeoutInSeconds => (uint)RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "BitsNoProgressTimeoutInSeconds", 120, _registry);

        //
        // Summary:
        //     Gets a value indicating there should be a deep check or even a shallow check whenverifying a
        //     cached bundle. .
        public bool DisableDeepBundleCheckOptimization => RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "DisableDeepBundleCheckOptimization", 0, _registry) == 1;

        //
        // Summary:
        //     Gets number of retries when couldn't connect agent registration via WCF
        public int WcfRetries => RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "WcfRetries", 5, _registry);

        //
        // Summary:
        //     Gets base delays in seconds when couldn't connect agent registration via WCF
        public int WcfBaseDelaysInSecs => RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "WcfBaseDelaysInSecs", 5, _registry);

        //
        // Summary:
        //     Gets the local machine restart interval.
        public int MachineRestartInterval => RegistryHelper.MachineRestartInterval;

        //
        // Summary:
        //     Gets the milliseconds elapsed since the system started
        public long BootMilliseconds
        {
            get
            {
                try
                {
                    // Environment.TickCount64 does not wrap, so a machine up for more than about
                    // 24.9 days still gives its real boot time.
                    return Environment.TickCount64;
                }
                catch (Exception)
                {
                    // If reading the tick count throws, int.MaxValue is returned, so the machine
                    // looks as if it has been up for about 24.9 days.
                    return int.MaxValue;
                }
            }
        }

        //
        // Summary:
        //     Gets the delay in seconds of the window between a new version is detected and the
        //     machine is rebooted so the version can be upgraded.
        public int UpgradeDelayInSeconds => 120;

        /// <summary>
        /// Only a stored value of exactly 1 turns this on; 0, a missing value or any other number
        /// leaves it off.
        /// </summary>
        public bool SafeRebootDisabled => RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "SafeRebootDisabled", 0, _registry) == 1;

        //
        // Summary:
        //     Gets the directory path under ProgramData where installers are kept.
        public string InstallersBasePath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obrotro\\WorkspaceCloud\\InstallExes\\";

        /// <summary>
        /// Like the other flags here, any value other than 1, including a missing setting, reads as
        /// false.
        /// </summary>
        public bool AdvancedConnectivityChecks => RegistryHelper.GetSetting(SettingSection.AgentWatchDog, "AdvancedConnectivityChecks", 0, _registry) == 1;

        //
        // Summary:
        //     Generates a service uri for a specific Obrotro Cloud Service from base service url
        //     and customer name .
        //
        // Parameters:
        //   service:
        //     Service for URI
        //
        //   customer:
        //     (Optional) Customer name
        //
        //   global:
        //     Use service address format global
        //
        // Returns:
        //     Uri.
        public string GenerateServiceUri(string service, string customer, IAgentWatchDogSettings settings, bool global = false)
        {
            string serviceAddressFormat;
            // Precedence: the branch integration format wins over the global format, and the
            // global format is used only when requested and not empty.
            if (BranchIntegrationUtils.UseBranchIntegrationFormat(service, settings))
            {
                serviceAddressFormat = settings.RegistrySettings.BranchIntegrationServiceAddressFormat;
            }
            else if (global && !string.IsNullOrEmpty(settings.RegistrySettings.ServiceAddressFormatGlobal))
            {
                serviceAddressFormat = settings.RegistrySettings.ServiceAddressFormatGlobal;
            }
            else
            {
                serviceAddressFormat = settings.RegistrySettings.ServiceAddressFormat;
            }
            // An empty chosen format or an empty service name yields an empty string instead of an
            // invalid URI, so callers must check for empty.
            if (string.IsNullOrEmpty(serviceAddressFormat) || string.IsNullOrEmpty(service))
            {
                return string.Empty;
            }
            UriBuilder uri = new UriBuilder(serviceAddressFormat.Replace("https://service", "https://" + service))
            {
                Path = (string.IsNullOrEmpty(customer) ? settings.RegistrySettings.CustomerName : customer)
            };
            return uri.Uri.ToString();
        }
    }
}

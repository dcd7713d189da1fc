using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.WindowsInstaller.Settings;

namespace Obrotro.CloudServices.AutoUpdater.Core.Settings
{
    /// <summary>
    /// Windows installer settings
    /// </summary>
    public sealed class WindowsInstallerSettings : IWindowsInstallerSettings
    {
        /// <summary>
        /// May be null; it is forwarded as is to every RegistryHelper call.
        /// </summary>
        private readonly IRegistry _registry;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsInstallerSettings" /> class.
        /// </summary>
        /// <param name="registry">The registry.</param>
        public WindowsInstallerSettings(IRegistry registry = null)
        {
            _registry = registry;
        }

        /// <summary>
        /// Gets the installed edge service version from the registry
        /// </summary>
        /// <value>
        /// The edge service version.
        /// </value>
        public string EdgeServiceVersion =>
            RegistryHelper.GetInstalledVersion("{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}", _registry);

        /// <summary>
        /// Gets the WCF retries count.
        /// </summary>
        /// <value>
        /// The wcf retries.
        /// </value>
        public int WcfRetries => RegistryHelper.GetSetting<int>(SettingSection.AgentAdministration, "WcfRetries", 5, _registry);

        /// <summary>
        /// Gets the WCF base retries delay in seconds.
        /// </summary>
        /// <value>
        /// The delay in seconds.
        /// </value>
        public int WcfBaseDelaysInSecs => RegistryHelper.GetSetting<int>(SettingSection.AgentAdministration, "WcfBaseDelaysInSecs", 5, _registry);

        /// <summary>
        /// Gets the machine restart interval.
        /// </summary>
        /// <value>
        /// The machine restart interval.
        /// </value>
        public int MachineRestartInterval => RegistryHelper.MachineRestartInterval;
    }
}

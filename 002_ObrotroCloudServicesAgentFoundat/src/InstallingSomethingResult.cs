namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to representing different type of Installing result.
    /// </summary>
    public enum InstallingSomethingResult
    {
        /// <summary>
        /// No reboot operation happening.
        /// </summary>
        None,

        /// <summary>
        /// Windows Update
        /// </summary>
        WindowsUpdates,

        /// <summary>
        /// Windows Installer
        /// </summary>
        WindowsInstaller,

        /// <summary>
        /// Error in getting status.
        /// </summary>
       Error
    }
}

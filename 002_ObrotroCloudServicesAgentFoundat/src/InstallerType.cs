namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold types of Installer
    /// </summary>
    public enum InstallerType
    {
        /// <summary>
        /// All type of install bundle and msi
        /// </summary>
        All,

        /// <summary>
        /// Bundle type of installer.
        /// </summary>
        Bundle,

        /// <summary>
        /// Msi type of installer.
        /// </summary>
        Msi,
    }
}

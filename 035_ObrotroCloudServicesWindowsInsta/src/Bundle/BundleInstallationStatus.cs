namespace Obrotro.CloudServices.WindowsInstaller.Bundle
{
    /// <summary>
    /// Represents the installation status of a bundle.
    /// </summary>
    public enum BundleInstallationStatus
    {
        /// <summary>
        /// Zero so a default value means the status was not determined.
        /// </summary>
        Unknown = 0,
        Installed,
        NotInstalled
    }
}

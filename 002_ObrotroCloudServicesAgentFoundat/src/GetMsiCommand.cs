namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold command request resource of GetMsi
    /// </summary>
    public sealed class GetMsiCommand
    {
        /// <summary>
        /// Gets or sets parameter to filter list of installers type, by default it is All.
        /// Allowed values: Bundle, Msi, All
        /// </summary>
        public InstallerType Installer { get; set; }
    }
}

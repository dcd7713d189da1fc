namespace Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates
{
    /// <summary>
    /// Enum to hold the different types of Update operations.
    /// </summary>
    public enum UpdateOperation
    {
        /// <summary>
        /// Installation operation.
        /// </summary>
        Installation = 1,

        /// <summary>
        /// UnInstallation operation.
        /// </summary>
        Uninstallation = 2
    }
}

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold the different types of Msi operations and results.
    /// </summary>
    public enum MsiOperation
    {
        /// <summary>
        /// Uninstall operation.
        /// </summary>
        UnInstall,

        /// <summary>
        /// Get Products operation.
        /// </summary>
        GetProducts,

       /// <summary>
        /// Get Bundle operation.
        /// </summary>
       GetBundles,
    }
}

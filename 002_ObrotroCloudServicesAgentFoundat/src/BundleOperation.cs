namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to represent the different types of bundle operations.
    /// </summary>
    public enum BundleOperation
    {
        /// <summary>
        /// Uninstall operation.
        /// </summary>
        Uninstall,
    }
}

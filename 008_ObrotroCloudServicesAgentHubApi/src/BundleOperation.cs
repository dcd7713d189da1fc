namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// List of operations that the Bundle dispatcher is currently supporting.
    /// </summary>
    public enum BundleOperation
    {
        /// <summary>
        /// Only one operation, at zero.
        /// </summary>
        Uninstall = 0
    }
}

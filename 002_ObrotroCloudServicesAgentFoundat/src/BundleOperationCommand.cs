namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold command request resource of Bundle
    /// </summary>
    public sealed class BundleOperationCommand
    {
        /// <summary>
        /// Type of operation to perform
        /// </summary>
        public BundleOperation Operation { get; set; }

        /// <summary>
        /// Product Code of Bundle
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Curent version of Bundle to check version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Bundle Upgrade Code
        /// </summary>
        public string BundleUpgradeCode { get; set; }
    }
}

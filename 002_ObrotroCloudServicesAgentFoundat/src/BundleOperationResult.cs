namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold operation result resource of Bundle
    /// </summary>
    public class BundleOperationResult
    {   
        /// <summary>
        /// The exit code of the specified bundle.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// Hold any additional information if needed in the future.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The operation that was performed.
        /// </summary>
        public BundleOperation Operation { get; set; }
    }
}

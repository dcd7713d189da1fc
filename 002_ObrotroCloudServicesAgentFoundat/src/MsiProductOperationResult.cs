using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Result of an Msi operation; Products is filled for the listing operations and may be null
    /// otherwise.
    /// </summary>
    public class MsiProductOperationResult
    {
        /// <summary>
        /// The exit code of the specified product.
        /// </summary>
        public int ExitCode { get; set; }

        /// <summary>
        /// Hold any additional information if needed in the future.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The operation that was performed.
        /// </summary>
        public MsiOperation Operation { get; set; }

        /// <summary>
        /// List of MsiProducts.
        /// </summary>
        public IList<MsiProduct> Products { get; set; }
    }
}

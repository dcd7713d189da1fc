namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models
{
    using System;

    /// <summary>
    /// Represents result of of recreate service host.
    /// </summary>
    public sealed class RecreateServiceHostResult
    {
        /// <summary>
        /// Gets or sets service path.
        /// </summary>
        public string ServicePath { get; set; }

        /// <summary>
        /// Gets or sets status of recreate service host.
        /// </summary>
        public Boolean Status { get; set; }

        /// <summary>
        /// Gets or sets message of the status of the recreate service host.
        /// </summary>
        public string Message { get; set; }
    }
}

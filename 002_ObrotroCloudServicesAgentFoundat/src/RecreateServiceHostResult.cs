namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold service data model
    /// </summary>
    public sealed class RecreateServiceHostResult
    {
        /// <summary>
        /// Gets or sets ServicePath after modifying bypassLocal is:p value.
        /// </summary>
        public string ServicePath { get; set; }

        /// <summary>
        /// Gets or sets result is succesful or not.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets status message to get better insights for status.
        /// </summary>
        public string Message { get; set; }
    }
}

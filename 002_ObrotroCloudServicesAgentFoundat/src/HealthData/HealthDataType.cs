using System.ComponentModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData
{
    /// <summary>
    /// Type of health data.
    /// </summary>
    public enum HealthDataType
    {
        /// <summary>
        /// Gets or sets Metrics
        /// </summary>
        [Description("Metrics")]
        Metrics,

        /// <summary>
        /// Gets or sets Connectivity
        /// </summary>
        [Description("Connectivity")]
        Connectivity,

        /// <summary>
        /// Gets or sets Trigger
        /// </summary>
        [Description("Trigger")]
        Trigger,

        /// <summary>
        /// Gets or sets Connectivity and Metrics for monitoring from central services.
        /// </summary>
        [Description("Connectivity and Metrics")]
        All
    }
}

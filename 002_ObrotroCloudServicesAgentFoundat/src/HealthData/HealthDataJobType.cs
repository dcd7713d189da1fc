using System.ComponentModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData
{
    /// <summary>
    /// Type of HealthData Job
    /// </summary>
    public enum HealthDataJobType
    {
        /// <summary>
        /// Gets or sets Interval
        /// </summary>
        [Description("Interval HealthdataJob")]
        Interval,

        /// <summary>
        /// Gets or sets OnDemand
        /// </summary>
        [Description("On Demand HealthDataJob")]
        OnDemand
    }
}

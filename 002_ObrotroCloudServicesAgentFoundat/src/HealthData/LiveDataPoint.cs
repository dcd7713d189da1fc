using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData
{
    /// <summary>
    /// Defines a Live Data Point
    /// </summary>
    public sealed class LiveDataPoint
    {
        /// <summary>
        /// Gets or sets TimeStamp
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public float Value { get; set; }
    }
}

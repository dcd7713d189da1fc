using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData
{
    /// <summary>
    /// Defines a Sample Average Data Point
    /// </summary>
    public sealed class SampledAverageDataPoint
    {
        /// <summary>
        /// Gets or sets StartTimeStamp
        /// </summary>
        public DateTime StartTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets EndTimeStamp
        /// </summary>
        public DateTime EndTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public float Value { get; set; }
    }
}

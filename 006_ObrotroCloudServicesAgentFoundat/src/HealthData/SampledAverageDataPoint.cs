using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData
{
    /// <summary>
    /// Represents average data
    /// </summary>
    public sealed class SampledAverageDataPoint
    {
        /// <summary>
        /// Gets or sets the start time stamp.
        /// </summary>
        public DateTime StartTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the end time stamp.
        /// </summary>
        public DateTime EndTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the average value.
        /// </summary>
        public float Value { get; set; }
    }
}

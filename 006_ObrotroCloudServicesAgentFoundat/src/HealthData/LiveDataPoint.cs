using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData
{
    /// <summary>
    /// Represents live data.
    /// </summary>
    public sealed class LiveDataPoint
    {
        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public float Value { get; set; }
    }
}

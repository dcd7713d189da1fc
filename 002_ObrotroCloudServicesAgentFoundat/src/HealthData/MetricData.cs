namespace Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData
{
    /// <summary>
    /// Defines HealthData Metric Data
    /// </summary>
    public sealed class MetricData
    {
        /// <summary>
        /// Gets or sets Provider
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets Version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets Identifier
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets Type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets SubType
        /// </summary>
        public string SubType { get; set; }

        /// <summary>
        /// Gets or sets LiveData
        /// </summary>
        public LiveDataPoint LiveData { get; set; }

        /// <summary>
        /// Gets or sets SampledAverageData
        /// </summary>
        public SampledAverageDataPoint SampledAverageData { get; set; }

        /// <summary>
        /// Gets or sets MaxValue
        /// </summary>
        public float MaxValue { get; set; }
    }
}

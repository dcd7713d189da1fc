using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData
{
    /// <summary>
    /// Represents metric result message.
    /// </summary>
    public class MetricResultMessage : Message
    {
        /// <summary>
        /// Gets or sets metric result model.
        /// </summary>
        public IEnumerable<MetricResultModel> Results { get; set; }
    }

    /// <summary>
    /// Represents metric result model.
    /// </summary>
    public sealed class MetricResultModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance has a threshold alert.
        /// </summary>
        public Boolean Alert { get; set; }

        /// <summary>
        /// Gets or sets the provider.
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets the version of the provider.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the live data.
        /// </summary>
        public LiveDataPoint LiveData { get; set; }

        /// <summary>
        /// Gets or sets the average data.
        /// </summary>
        public SampledAverageDataPoint SampledAverageData { get; set; }
    }
}

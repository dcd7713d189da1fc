using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Command for Health data
    /// </summary>
    public sealed class HealthDataCommand
    {
        /// <summary>
        /// Gets or sets RequestId.
        /// when type is metrics, all NULL indicates all latest metrics.
        /// When type is connectivity
        /// RequestId
        ///     NULL - no request
        ///     Non Null - Always triggers connectivity report.
        ///     TransactionId
        ///     NULL - latest data
        ///     Non Null - data for prior transaction id which may return empty if too old
        /// </summary>
         public string RequestId { get; set; }

        /// <summary>
        /// Gets or sets TransactionId
        /// <see cref="RequestId"/>
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets or sets Type - Metrics or Connectivity
        /// </summary>
        public HealthDataType Type { get; set; }

        /// <summary>
        /// Gets or sets InLastMinutes - Optional Integer. If not specifies, defaults to all latest counters.
        /// </summary>
        public int? InLastMinutes { get; set; }
    }
}

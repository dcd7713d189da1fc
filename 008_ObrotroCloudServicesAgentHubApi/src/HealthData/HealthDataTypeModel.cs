using System.ComponentModel;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public enum HealthDataTypeModel
    {
        /// <summary>
        /// Implicit values 0 to 3; order matters.
        /// </summary>
        [Description("Metrics")] Metrics, // only Metrics data (history and environment)
        [Description("Connectivity")] Connectivity, // only Connectivity data
        [Description("Trigger")] Trigger, // message from connector
        [Description("MetricsAndConnectivity")] MetricsAndConnectivity    // Metrics, environment  and connectivity health data
    }
}

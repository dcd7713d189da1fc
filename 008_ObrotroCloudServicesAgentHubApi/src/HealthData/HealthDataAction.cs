using System.ComponentModel;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public enum HealthDataAction
    {
        /// <summary>
        /// Descriptions match the member names.
        /// </summary>
        [Description("Unknown")] Unknown, // unknown type of Health Data
        [Description("Triggered")] Triggered, // message from connector
        [Description("Rejected")] Rejected    // rejected by server Health Data Collector
    }
}

/*
 * Enums for health data actions and health data types; each member carries a Description attribute
 * matching its name.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentHub.ApiClient.Models;

namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData
{
    public enum HealthDataAction
    {
        [Description("Unknown")] Unknown,
        [Description("Triggered")] Triggered,
        [Description("Rejected")] Rejected
    }

    public enum HealthDataTypeModel
    {
        [Description("Metrics")] Metrics,
        [Description("Connectivity")] Connectivity,
        [Description("Trigger")] Trigger,
        /// <summary>
        /// MetricsAndConnectivity is its own member (value 3), not a flag combination of the two.
        /// </summary>
        [Description("MetricsAndConnectivity")] MetricsAndConnectivity
    }
}

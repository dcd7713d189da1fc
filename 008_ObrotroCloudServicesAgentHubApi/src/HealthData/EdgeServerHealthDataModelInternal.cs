/*
 * Wraps a health report with an exit code and message. It has no sample.
 */
namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class EdgeServerHealthDataModelInternal
    {
        public int ExitCode { get; set; }
        public string Message { get; set; }
        public ConnectorHealthDataModel HealthData { get; set; }
    }
}

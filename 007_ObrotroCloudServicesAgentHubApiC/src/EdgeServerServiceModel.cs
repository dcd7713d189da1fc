/*
 * Pairs a service status with a startup type, two enum values that hold the enum value 0 until
 * assigned.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerServiceModel
    {
        public ServiceStatusType ServiceStatus { get; set; }

        public ServiceStartupType StartupType { get; set; }
    }
}

/*
 * Sets an edge server's maintenance flag; when the flag is not set it is false.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerInMaintenanceUpdateModel
    {
        public bool InMaintenance { get; set; }

        internal static EdgeServerInMaintenanceUpdateModel Sample
        {
            get
            {
                return new EdgeServerInMaintenanceUpdateModel { InMaintenance = false };
            }
        }
    }
}

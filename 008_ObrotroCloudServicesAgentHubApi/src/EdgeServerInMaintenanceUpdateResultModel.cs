/*
 * Returns an edge server's GUID id together with its maintenance flag. Sample is declared before
 * the properties, which does not change behavior.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerInMaintenanceUpdateResultModel
    {
        internal static EdgeServerInMaintenanceUpdateResultModel Sample
        {
            get
            {
                return new EdgeServerInMaintenanceUpdateResultModel { Id = "55892e17-80f6-415f-9c65-7395632f0223", InMaintenance = false };
            }
        }

        [Sanitize]
        [GuidDataType]
        public string Id { get; set; }

        public bool InMaintenance { get; set; }
    }
}

/*
 * Request to set the override flag on a connector's maintenance history, identified by location
 * and connector id.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class UpdateMaintenanceHistoryOverrideModel
    {
        /// <summary>
        /// Both ids are strings sanitized and checked as GUID text.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        public string LocationId { get; set; }
        [Sanitize]
        [GuidDataType]
        public string EdgeServerId { get; set; }
        /// <summary>
        /// A bool here, while `MaintenanceHistoryModel` holds `Override` as a string.
        /// </summary>
        public bool Override { get; set; }
        internal static UpdateMaintenanceHistoryOverrideModel Sample
        {
            get
            {
                return new UpdateMaintenanceHistoryOverrideModel
                {
                    LocationId = "e0d3b5fb-3924-4a42-9aaa-c6e1589b4160",
                    EdgeServerId = "006197d6-8d72-4317-940b-cc9fa26c8d82",
                    Override = true
                };
            }
        }
    }
}

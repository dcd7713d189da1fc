/*
 * Request to set or clear the delay flag on a connector's maintenance history, identified by
 * location and connector id.
 */
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class UpdateMaintenanceHistoryDelayModel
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
        /// A plain bool: an omitted value binds as false.
        /// </summary>
        public bool Delayed { get; set; }
        internal static UpdateMaintenanceHistoryDelayModel Sample
        {
            get
            {
                return new UpdateMaintenanceHistoryDelayModel
                {
                    LocationId = "e0d3b5fb-3924-4a42-9aaa-c6e1589b4160",
                    EdgeServerId = "006197d6-8d72-4317-940b-cc9fa26c8d82",
                    Delayed = false
                };
            }
        }
    }
}

/*
 * Links health data to a request id and an optional action.
 */
using System;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class RequestDetail
    {   
        public string RequestId { get; set; }
        /// <summary>
        /// Nullable, so a detail with no action serializes the action as null.
        /// </summary>
        public HealthDataAction? Action { get; set; }
        internal static RequestDetail Sample => new RequestDetail
        {
            RequestId = Guid.NewGuid().ToString(),
            Action = HealthDataAction.Triggered
        };
    }
}

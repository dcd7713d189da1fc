/*
 * Request body holding only a request id.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class RequestPayloadModel
    {
        public string RequestId { get; set; }
    }
}

/*
 * Response envelope: sender, request id, a data-type tag and the connector health report.
 */
using System;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class ResponsePayloadModel
    {
        public string SenderId { get; set; }
        public string RequestId { get; set; }
        /// <summary>
        /// A free string rather than an enum; the sample uses "connector_health".
        /// </summary>
        public string DataType { get; set; }
        public ConnectorHealthDataModel Data { get; set; }

        internal static ResponsePayloadModel Sample => new ResponsePayloadModel
        {
           DataType = "connector_health",
           Data = ConnectorHealthDataModel.Sample,
           RequestId = Guid.NewGuid().ToString(),
           SenderId = "agenthub"
        };
    }
}

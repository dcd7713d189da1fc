/*
 * Request body that moves one customer, identified by CustomerId, into a canary state. CustomerId
 * carries the Sanitize and ShortString attributes; State is a CanaryStates value, Normal in
 * Sample.
 */
using http = System.Net.Http;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class CustomerCanaryStateUpdateModel
    {
        [Sanitize][ShortString]
        public string CustomerId { get; set; }

        public CanaryStates State { get; set; }

        internal static CustomerCanaryStateUpdateModel Sample => new CustomerCanaryStateUpdateModel
        {
            CustomerId = "acme",
            State = CanaryStates.Normal
        };
    }
}

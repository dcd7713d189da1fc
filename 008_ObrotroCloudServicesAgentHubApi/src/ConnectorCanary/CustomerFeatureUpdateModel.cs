/*
 * Request body that turns one named feature on or off for one customer. Both string fields carry
 * Sanitize and ShortString attributes; Enabled is a plain bool, so an omitted value arrives as
 * false.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class CustomerFeatureUpdateModel
    {
        [Sanitize][ShortString]
        public string CustomerId { get; set; }

        [Sanitize][ShortString]
        public string FeatureName { get; set; }

        public bool Enabled { get; set; }

        internal static CustomerFeatureUpdateModel Sample => new CustomerFeatureUpdateModel
        {
            CustomerId = "acme",
            FeatureName = "featureX",
            Enabled = true
        };
    }
}

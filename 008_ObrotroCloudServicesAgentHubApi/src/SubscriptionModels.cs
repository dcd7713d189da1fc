using http = System.Net.Http;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// This is currently unused legacy code; enumerating it does no harm. We do re-use the core concepts though
    /// </summary>
    [System.Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public enum SubscriptionAvailabilityModel
    {
        /// <summary>
        /// Obsolete, so any use raises a compiler warning.
        /// </summary>
        Available,
        Unavailable
    }

    /// <summary>
    /// This is currently unused legacy code; enumerating it does no harm. We do re-use the core concepts though
    /// </summary>
    [System.Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public enum SubscriptionAvailabilityType
    {
        /// <summary>
        /// Also obsolete.
        /// </summary>
        Free,
        Paid
    }
}

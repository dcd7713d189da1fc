/*
 * Obsolete availability enums with fixed values. SubscriptionAvailabilityType.Paid is the default
 * argument for the client's obsolete service bus connection methods.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public enum SubscriptionAvailabilityModel
    {
        Available = 0,
        Unavailable = 1
    }

    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public enum SubscriptionAvailabilityType
    {
        Free = 0,
        Paid = 1
    }
}

/*
 * Holds an optional availability filter; the type is marked obsolete, so any use raises a compiler
 * warning.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public class GetServiceBusConnectionOptions
    {
        public SubscriptionAvailabilityType? Availability { get; set; }
    }
}

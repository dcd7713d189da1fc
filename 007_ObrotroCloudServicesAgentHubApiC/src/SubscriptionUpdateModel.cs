/*
 * Holds name, email and tenant strings plus an int usage that reads 0 until assigned; marked
 * obsolete, so uses raise a compiler warning.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class SubscriptionUpdateModel
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public int Usage { get; set; }
        public string TenantId { get; set; }
    }
}

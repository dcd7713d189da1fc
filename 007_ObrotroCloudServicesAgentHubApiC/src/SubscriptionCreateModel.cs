/*
 * Holds identifier, name, email and tenant strings; the type is marked obsolete, so any use raises
 * a compiler warning.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class SubscriptionCreateModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string TenantId { get; set; }
    }
}

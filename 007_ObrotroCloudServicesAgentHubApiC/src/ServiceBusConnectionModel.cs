/*
 * Describes one connection record: names, a connection string, subscription and region, a deletion
 * flag, and four nullable dates for creation, update, key rotation and deletion. The type is
 * marked obsolete, so each use raises a compiler warning.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class ServiceBusConnectionModel
    {
        public string CustomerName { get; set; }
        public string ServiceBusName { get; set; }
        public string ConnectionString { get; set; }
        public string SubscriptionId { get; set; }
        public string Region { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public DateTime? ServiceBusKeyRotationDate { get; set; }
        public DateTime? DeletedDate { get; set; }
    }
}

/*
 * Holds a customer name; the type is marked obsolete, so any use raises a compiler warning.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class RotateConnectionStringModel
    {
        public string CustomerName { get; set; }
    }
}

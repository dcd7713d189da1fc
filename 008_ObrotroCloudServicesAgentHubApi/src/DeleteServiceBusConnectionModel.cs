/*
 * Names the customer whose service bus connection is to be removed.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// Obsolete is given only a message, so any use of the type raises a build warning, not an
    /// error.
    /// </summary>
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class DeleteServiceBusConnectionModel
    {
        public string CustomerName { get; set; }

        internal static DeleteServiceBusConnectionModel Sample
        {
            get
            {
                return new DeleteServiceBusConnectionModel { CustomerName = "acme" };
            }
        }
    }
}

/*
 * Builds request headers that identify the caller by the customer value given at construction and
 * carry no credentials. The two-argument form also adds the messaging namespace, and neither form
 * uses the destination URI.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Client.Auth
{
    /// <summary>
    /// Auth class for no authentication TEST ONLY
    /// </summary>
    public class NoAuthentication : IAuthentication
    {
        public NoAuthentication(string customer)
        {
            Customer = customer;
        }

        public string Customer { get; }

        /// <summary>
        /// Each call returns a new dictionary, so a caller can change it without affecting later
        /// calls.
        /// </summary>
        public IDictionary<string, string> CreateHeaders(Uri destination, string messagingNamespace)
        {
            return new Dictionary<string, string>
            {
                {SignalBusHeaders.Customer, Customer},
                {SignalBusHeaders.MessagingNamespace, messagingNamespace}
            };
        }

        public IDictionary<string, string> CreateHeaders(Uri destination)
        {
            return new Dictionary<string, string>
            {
                {SignalBusHeaders.Customer, Customer}
            };
        }
    }
}

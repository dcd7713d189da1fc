using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models
{
    /// <summary>
    /// One customer with its service states, named by the same short name, display name, nickname
    /// and org id used elsewhere for customers. ServiceStates is null, not empty, when no services
    /// are activated.
    /// </summary>
    public sealed class CustomerServiceStatesModel
    {
        /// <summary>
        /// Gets or sets a unique identifier (short name) for the customer.
        /// </summary>
        /// <value>
        /// Customer's short name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a user friendly name for the customer. This value is
        /// provided by the customer and can be modified.
        /// </summary>
        /// <value>
        /// Customer display name.
        /// </value>
        public string DisplayName { get; set; }

        public string Nickname { get; set; }

        public string OrgId { get; set; }

        /// <summary>
        /// Gets or sets the service states for the customer
        /// </summary>
        /// <value>
        /// Will be <c>null</c> if no services are activated for the customer.
        /// </value>
        public IEnumerable<ServiceStateResultModel> ServiceStates { get; set; }
    }

    /// <summary>
    /// Wrapper for a list of customers with their service states.
    /// </summary>
    public sealed class CustomersServicesStateModel
    {
        public IEnumerable<CustomerServiceStatesModel> Items { get; set; }
    }
}

using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    /// <summary>
    /// Holds a single OrgId, so any alias identifiers have to be set later through OrgIds on the
    /// customer record.
    /// </summary>
    public sealed class UniversalCustomerReserveModel
    {
        /// <summary>
        /// Identifier from the identity provider.
        /// </summary>
        public string OrgId { get; set; }
    }
}

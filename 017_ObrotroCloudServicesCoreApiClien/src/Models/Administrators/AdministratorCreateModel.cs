using System.ComponentModel.DataAnnotations;
using Obrotro.CloudServices.Core.ApiClient.Models.Customers;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Administrators
{
    /// <summary>
    /// Body of CreateCustomerAdminAsync: a new administrator (as in a customer create) for the
    /// customer named by CustomerId, the same key that AdministratorDeleteModel carries.
    /// </summary>
    public class AdministratorCreateModel : CustomerAdministratorCreateModel
    {
        [Required]
        public string CustomerId { get; set; }
    }

    /// <summary>
    /// The administrator as created by the service, with its assigned Id.
    /// </summary>
    public class AdministratorCreateResult : AdministratorModel
    {
        public string CustomerId { get; set; }
    }
}

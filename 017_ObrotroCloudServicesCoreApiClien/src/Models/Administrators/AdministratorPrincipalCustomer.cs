using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Administrators
{
    /// <summary>
    /// One customer entry within AdministratorPrincipalCustomers.
    /// </summary>
    public class AdministratorPrincipalCustomer
    {
        // service specific id of customer
        public string CustomerId { get; set; }

        // name of the customer
        public string Name { get; set; }

        // id of customer in orgs table
        public string OrgId { get; set; }

        // the service region in which to deploy
        public string Geo { get; set; }
    }

    /// <summary>
    /// Lists the customers administered by one principal, identified by Sub.
    /// </summary>
    public class AdministratorPrincipalCustomers
    {
        public string Sub { get; set; }

        // details of all the customers for which sub is an administrator
        public IList<AdministratorPrincipalCustomer> Customers { get; set; }
    }
}

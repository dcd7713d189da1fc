/*
 * Administrator record whose username is required and must pass email-address validation; id and
 * person id are unchecked.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Administrators
{
    public class AdministratorModel
    {
        public string Id { get; set; }

        [EmailAddress]
        [Required]
        public string Username { get; set; }
        public string PersonId { get; set; }
    }
}

using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Administrators
{
    public class AdministratorDeleteModel
    {
        // internal admin id of user
        [Required]
        public string Id { get; set; }

        // user's login ID
        [Required]
        [EmailAddress]
        public string Username { get; set; }

        // unique ID for every customer person
        public string PersonId { get; set; }

        /// <summary>
        /// Required with Id and Username; PersonId is optional.
        /// </summary>
        [Required]
        public string CustomerId { get; set; }
    }
}

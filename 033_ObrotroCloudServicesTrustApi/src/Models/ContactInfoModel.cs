/*
 * Contact details of a service; GetContactInfo returns it and UpdateContactInfo overwrites it.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class ContactInfoModel
    {
        public string Email { get; set; }
    }
}

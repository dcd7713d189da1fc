/*
 * Public keys in Items, with a service profile name and a multi-tenant flag.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class PublicKeyCollection : CollectionResultModel<string>
    {
        public bool IsMultiTenantService { get; set; }

        public string ServiceProfile { get; set; }
    }
}

/*
 * Customer record with id, service profile, access type, geo and admin oid, all as strings.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class TokenCustomerModel
    {
        public string CustomerId { get; set; }

        public string ServiceProfile { get; set; }

        public string AccessType { get; set; }

        public string Geo { get; set; }

        public string AdminOid { get; set; }
    }
}

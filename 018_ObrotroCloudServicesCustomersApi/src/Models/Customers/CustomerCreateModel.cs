/*
 * Input for creating a customer: names, requested services, the first administrator (a type from
 * the core client, brought in by alias), country, OrgId, service profile, nickname, reseller and
 * geo.
 */
using CustomerAdministratorCreateModel = Obrotro.CloudServices.Core.ApiClient.Models.Customers.CustomerAdministratorCreateModel;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class CustomerCreateModel
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string[] Services { get; set; }

        public CustomerAdministratorCreateModel Admin { get; set; }

        public string Country { get; set; }

        public string OrgId { get; set; }

        public string ServiceProfile { get; set; }

        public string NickName { get; set; }

        public string   ResellerId { get; set; }

        public string Geo { get; set; }
    }
}

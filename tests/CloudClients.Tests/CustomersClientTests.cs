using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.CloudServices.Customers.ApiClient;
using Obrotro.CloudServices.Customers.ApiClient.Models.Customers;
using Xunit;

namespace CloudClients.Tests
{
    [Collection(nameof(StandIn))]
    public class CustomersClientTests
    {
        private readonly StandIn _standIn;

        public CustomersClientTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Created_customers_are_found_by_name_and_org_id_listed_and_deleted_by_name()
        {
            using var client = new CustomersClient(_standIn.Url("customers-svc"));

            var acme = await client.CreateCustomerAsync(new CustomerCreateModel { Name = "acme", DisplayName = "Acme Ltd", OrgId = "org-1" });
            await client.CreateCustomerAsync(new CustomerCreateModel { Name = "globex", DisplayName = "Globex", OrgId = "org-2" });

            Assert.Equal("acme", acme.Id);
            Assert.Equal("Globex", (await client.GetCustomerAsync("globex")).DisplayName);
            Assert.Equal("acme", (await client.GetCustomerByOrgIdAsync("org-1")).Name);
            Assert.Equal(new[] { "acme", "globex" }, (await client.GetCustomersAsync()).Items.Select(c => c.Name));
            Assert.True(await client.DeleteCustomerAsync("acme"));
            Assert.Null(await client.GetCustomerAsync("acme", ignoreNotFound: true));
            Assert.Null(await client.GetCustomerByOrgIdAsync("org-1", ignoreNotFound: true));
        }

        [Fact]
        public async Task Missing_customer_throws_CustomerException_with_status_and_detail()
        {
            using var client = new CustomersClient(_standIn.Url("customers-missing"));

            var error = await Assert.ThrowsAsync<CustomerException>(() => client.GetCustomerAsync("nosuch"));

            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Contains("customers/nosuch", error.Detail);
        }
    }
}

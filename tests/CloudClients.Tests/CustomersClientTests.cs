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
        public async Task Create_get_list_and_delete_a_customer()
        {
            using var client = new CustomersClient(_standIn.Url("customers-svc"));

            var created = await client.CreateCustomerAsync(new CustomerCreateModel { Name = "acme", DisplayName = "Acme Ltd", Country = "GB" });
            Assert.Equal("Acme Ltd", (await client.GetCustomerAsync(created.Id)).DisplayName);
            Assert.Contains((await client.GetCustomersAsync()).Items, c => c.Name == "acme");

            Assert.True(await client.DeleteCustomerAsync(created.Id));
            Assert.Null(await client.GetCustomerAsync(created.Id, ignoreNotFound: true));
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

using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.CloudServices.Registry.Api;
using Obrotro.CloudServices.Registry.Api.Clients;
using Obrotro.CloudServices.Registry.Api.Models;
using Xunit;

namespace CloudClients.Tests
{
    [Collection(nameof(StandIn))]
    public class RegistryClientTests
    {
        private readonly StandIn _standIn;

        public RegistryClientTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Master_terms_of_service_set_then_get()
        {
            using var client = new RegistryCustomerTermsOfServiceClient(_standIn.Url("registry-tos"));

            await client.SetMasterTermsOfService(new MasterTermsOfServiceModel { Version = "2024-05", HtmlContentUri = "https://terms.invalid/tos.html", RtfContentUri = "https://terms.invalid/tos.rtf" });

            Assert.Equal("2024-05", (await client.GetMasterTermsOfService()).Version);
        }

        [Fact]
        public async Task Created_resource_location_is_listed()
        {
            using var registry = new RegistryClient(_standIn.Url("registry-loc"));
            using var locations = new RegistryLocationsClient(_standIn.Url("registry-loc"));

            var created = await registry.Create(new ResourceLocationModel { Name = "London", TimeZone = "GMT Standard Time" });

            Assert.False(string.IsNullOrEmpty(created.Id));
            Assert.Contains((await locations.GetResourceLocations()).Items, l => l.Id == created.Id && l.Name == "London");
        }

        [Fact]
        public async Task Missing_route_throws_RegistryException_unless_not_found_is_ignored()
        {
            using var registry = new RegistryClient(_standIn.Url("registry-routes"));

            var error = await Assert.ThrowsAsync<RegistryException>(() => registry.GetRoute("root.Europe.Nowhere"));
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Contains("Nothing is stored", error.Detail);

            Assert.NotNull(await registry.GetRoute("root.Europe.Nowhere", ignoreNotFound: true));
        }

        [Fact]
        public async Task Customer_delete_reports_the_outcome_as_bool()
        {
            await _standIn.Seed("registry-cust/customers/acme", "{\"name\":\"acme\"}");
            using var client = new RegistryCustomersClient(_standIn.Url("registry-cust"));

            Assert.True(await client.DeleteCustomer("acme"));
            Assert.False(await client.DeleteCustomer("acme"));
        }
    }
}

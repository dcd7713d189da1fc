/*
 * Exercises the registry API clients against the shared StandIn server, each test under its own
 * base path so their stored state stays apart. Every test builds its clients from StandIn.Url,
 * runs a write-then-read sequence and asserts what the service returns: pending terms of service,
 * merged edge-proxy entries, per-customer features, listed locations, route errors and the outcome
 * of deleting a customer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.CloudServices.Registry.Api;
using Obrotro.CloudServices.Registry.Api.CanaryFeatures;
using Obrotro.CloudServices.Registry.Api.Clients;
using Obrotro.CloudServices.Registry.Api.Models;
using Xunit;

namespace CloudClients.Tests
{
    /// <summary>
    /// The collection attribute makes xUnit hand every class in this collection the same StandIn
    /// instance, started once.
    /// </summary>
    [Collection(nameof(StandIn))]
    public class RegistryClientTests
    {
        private readonly StandIn _standIn;

        public RegistryClientTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Customer_terms_are_pending_from_a_new_master_version_until_agreed()
        {
            // The reseller "root" and the customer "acme" get clients under separate paths; the
            // customer asks about terms that "root" sets.
            using var root = new RegistryCustomerTermsOfServiceClient(_standIn.Url("registry-tos/root"));
            using var customer = new RegistryCustomerTermsOfServiceClient(_standIn.Url("registry-tos/acme"));

            // Before any master version exists the customer has nothing pending, so the read
            // yields null.
            Assert.Null(await customer.GetCustomerTermsOfService("root"));
            await root.SetMasterTermsOfService(new MasterTermsOfServiceModel { Version = "2024-05", HtmlContentUri = "https://terms.invalid/tos.html" });
            Assert.Equal("2024-05", (await customer.GetCustomerTermsOfService("root")).Version);
            await customer.SetCustomerTermsOfService(new TermsOfServiceAgreementModel { Version = "2024-05", ResellerId = "root" });
            // Agreeing to the current master version clears the pending terms.
            Assert.Null(await customer.GetCustomerTermsOfService("root"));
            // A newer version, even one without a content URI, makes the terms pending again until
            // that version is agreed.
            await root.SetMasterTermsOfService(new MasterTermsOfServiceModel { Version = "2025-01" });
            Assert.Equal("2025-01", (await customer.GetCustomerTermsOfService("root")).Version);
        }

        [Fact]
        public async Task Edge_proxy_endpoints_set_are_read_back()
        {
            using var client = new RegistryEdgeProxyClient(_standIn.Url("registry-proxy/acme"));

            await client.SetEdgeProxy("acme", new List<EdgeProxyEndpoint> { new EdgeProxyEndpoint { Path = "/a", Endpoint = "10.0.0.1", Port = 80 }, new EdgeProxyEndpoint { Path = "/b", Endpoint = "10.0.0.2", Port = 81 } });
            // This call sends only "/b"; the expected read keeps "/a" and replaces "/b", so
            // entries are merged by path rather than the whole list replaced.
            await client.SetEdgeProxy("acme", new List<EdgeProxyEndpoint> { new EdgeProxyEndpoint { Path = "/b", Endpoint = "10.0.0.3", Port = 82 } });
            var read = await client.GetEdgeProxy();

            Assert.Equal(HttpStatusCode.OK, read.HttpStatusCode);
            Assert.Equal(new[] { "/a 10.0.0.1:80", "/b 10.0.0.3:82" }, read.EdgeProxyConfiguration.Select(e => $"{e.Path} {e.Endpoint}:{e.Port}"));
        }

#pragma warning disable CS0618 // the features client is marked obsolete
        [Fact]
        public async Task Feature_upserted_for_a_customer_is_enabled_for_that_customer_and_feature_only()
        {
            using var client = new RegistryFeaturesClient(_standIn.Url("registry-features"));

            await client.UpsertFeatureCustomer("acme", "fastlane", new FeatureCustomerUpdateModel { Enabled = true });
            await client.UpsertFeatureCustomer("globex", "fastlane", new FeatureCustomerUpdateModel { Enabled = false });

            // The enabled pair reads true; a feature never upserted for "acme" reads false rather
            // than failing, and "globex" stays false because its entry was written with Enabled
            // false.
            Assert.True(await client.IsCustomerFeatureEnabled("acme", "fastlane"));
            Assert.False(await client.IsCustomerFeatureEnabled("acme", "slowlane"));
            Assert.False(await client.IsCustomerFeatureEnabled("globex", "fastlane"));
        }
#pragma warning restore CS0618

        [Fact]
        public async Task Created_resource_location_is_listed()
        {
            // Both clients share the base path "registry-loc", so the location created through one
            // must appear in the list read by the other.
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

            // A route that was never stored surfaces as a RegistryException carrying the HTTP
            // status and the service's detail text.
            var error = await Assert.ThrowsAsync<RegistryException>(() => registry.GetRoute("root.Europe.Nowhere"));
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Contains("Nothing is stored", error.Detail);

            // With ignoreNotFound the same lookup returns a non-null result instead of throwing.
            Assert.NotNull(await registry.GetRoute("root.Europe.Nowhere", ignoreNotFound: true));
        }

        [Fact]
        public async Task Customer_delete_reports_the_outcome_as_bool()
        {
            // Seeding writes the customer document directly through a PUT, so the delete below has
            // something to remove without a create call.
            await _standIn.Seed("registry-cust/customers/acme", "{\"name\":\"acme\"}");
            using var client = new RegistryCustomersClient(_standIn.Url("registry-cust"));

            Assert.True(await client.DeleteCustomer("acme"));
            // Deleting again finds nothing and reports false instead of throwing.
            Assert.False(await client.DeleteCustomer("acme"));
        }
    }
}

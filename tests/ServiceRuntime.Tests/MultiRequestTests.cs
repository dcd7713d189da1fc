/*
 * Starts an HTTP server from CloudServicesStandIn on a random loopback port and stores one
 * customer under the us and eu geo paths. It then points a MultiRequestClient at all three geo
 * bases. InitializeAsync seeds the data before any test runs. The ap base never gets the customer,
 * so it answers 404, and the tests show how the success policy turns that mix into a result or an
 * error.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.MultiRequest;
using Obrotro.Stubs.CloudServices;
using Xunit;

namespace ServiceRuntime.Tests
{
    /// <summary>
    /// One request fanned out to the same service in three geos, served by the cloud-services stand-in on 127.0.0.1:
    /// two geos hold the resource, the third does not.
    /// </summary>
    public sealed class MultiRequestTests : IAsyncLifetime
    {
        /// <summary>
        /// Property names match the keys in the JSON bodies that InitializeAsync stores.
        /// </summary>
        public class Customer
        {
            public string Id { get; set; }

            public string Geo { get; set; }
        }

        private WebApplication _app;
        private string[] _geoUris;

        public async Task InitializeAsync()
        {
            // Port 0 lets the operating system pick a free port; BaseAddress reads back the port
            // actually bound.
            _app = CloudServicesStandIn.Start("http://127.0.0.1:0");
            var baseAddress = CloudServicesStandIn.BaseAddress(_app);
            // The trailing slash keeps the geo segment when a relative path such as customers/acme
            // is resolved against the base by URI rules.
            _geoUris = new[] { "us", "eu", "ap" }.Select(geo => new Uri(baseAddress, "customers-" + geo + "/").ToString()).ToArray();

            using var http = new HttpClient();
            foreach (var geo in new[] { "us", "eu" })
            {
                var body = new StringContent("{\"Id\":\"acme\",\"Geo\":\"" + geo + "\"}", Encoding.UTF8, "application/json");
                (await http.PutAsync(new Uri(baseAddress, "customers-" + geo + "/customers/acme"), body)).EnsureSuccessStatusCode();
            }
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        [Fact]
        public async Task At_least_one_returns_the_answers_of_the_geos_that_have_the_resource()
        {
            using var client = new MultiRequestClient(_geoUris, new RequestSettings());

            var customers = await client.GetAsync<Customer>(new MultiRequestOptions { SuccessPolicy = MultiRequestSuccessPolicy.AtLeastOne }, CancellationToken.None, "customers/acme");

            // Answers may arrive in any order, so the geos are sorted before comparing. The ap
            // miss is dropped rather than failing the call.
            Assert.Equal(new[] { "eu", "us" }, customers.Select(c => c.Geo).OrderBy(g => g));
        }

        [Fact]
        public async Task All_fails_with_the_status_of_the_geo_that_failed()
        {
            using var client = new MultiRequestClient(_geoUris, new RequestSettings());

            var error = await Assert.ThrowsAsync<HttpResponseException>(() =>
                client.GetAsync<Customer>(new MultiRequestOptions { SuccessPolicy = MultiRequestSuccessPolicy.All }, CancellationToken.None, "customers/acme"));

            // Only the ap geo lacks the customer, so its 404 is the status carried in the
            // exception.
            Assert.Equal(HttpStatusCode.NotFound, error.Response.StatusCode);
        }
    }
}

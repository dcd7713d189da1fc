/*
 * Drives CoreClient against the HTTP service of StandInFixture under the core/ path: it creates
 * customers, entitlements and orders and reads them back. All tests share one fixture, so records
 * persist across tests in one store, and the customer names created differ between tests. Failures
 * are checked as CoreException. A 404 keeps its status and detail, or becomes null when
 * ignoreNotFound is set, and a host that cannot be reached becomes ServiceUnavailable. One test
 * gets a token from TrustClient for client setup. Another swaps in a handler to inspect the exact
 * request URI.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Obrotro.CloudServices.Core.ApiClient;
using Obrotro.CloudServices.Core.ApiClient.Models;
using Obrotro.CloudServices.Core.ApiClient.Models.Customers;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Trust.Api;
using Xunit;

namespace CoreClients.Tests
{
    /// <summary>
    /// 017's CoreClient against the stand-in: customer, entitlement and order calls, and how
    /// failures reach the caller as CoreException.
    /// </summary>
    public class CoreClientTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _standIn;
        private readonly string _core;

        public CoreClientTests(StandInFixture standIn)
        {
            _standIn = standIn;
            // The trailing slash keeps core as a directory segment when later paths are resolved
            // against it.
            _core = new Uri(standIn.BaseAddress, "core/").ToString();
        }

        [Fact]
        public async Task CurrentCustomers_AreThoseOfTheTrustToken_AsSetupCallsIt()
        {
            using var client = new CoreClient(_core, null, true);
            await client.CreateCustomerAsync(new CustomerCreateModel { Name = "acme", DisplayName = "Acme Corp" });
            await client.CreateCustomerAsync(new CustomerCreateModel { Name = "initech", DisplayName = "Initech" });
            // The token is issued under the acme path with the setup client's secret.
            using var trust = new TrustClient(new Uri(_standIn.BaseAddress, "acme").ToString());
            var token = (await trust.ExchangeSecret("setup", "secret")).Token;

            // The bearer token decides the answer: only the acme customer is returned, even though
            // initech was created by the same client.
            var customers = await client.GetCurrentCustomersAsync(new RequestSettings { BearerToken = token });

            Assert.Equal("Acme Corp", customers.Items.Single().DisplayName);
        }

        [Fact]
        public async Task CreatedCustomers_FoundByNameAndOrgId_DeletedByName()
        {
            using var client = new CoreClient(_core);

            var created = await client.CreateCustomerAsync(new CustomerCreateModel { Name = "umbrella", DisplayName = "Umbrella", OrgId = "org-u" });
            await client.CreateCustomerAsync(new CustomerCreateModel { Name = "hooli", DisplayName = "Hooli", OrgId = "org-h" });

            // The created customer's Id equals the Name it was created with.
            Assert.Equal("umbrella", created.Id);
            Assert.Equal("Hooli", (await client.GetCustomerAsync("hooli")).DisplayName);
            Assert.Equal("umbrella", (await client.GetCustomerByOrgIdAsync("org-u")).Name);
            Assert.True(await client.DeleteCustomerAsync("umbrella"));
            // After deletion the lookup is a 404, which ignoreNotFound: true turns into null.
            Assert.Null(await client.GetCustomerAsync("umbrella", ignoreNotFound: true));
        }

        [Fact]
        public async Task Customer_UpdateThenGet()
        {
            using var client = new CoreClient(_core);

            // No create comes before this update, so the following get only succeeds if the update
            // alone leaves a readable customer.
            await client.UpdateCustomerAsync("globex", new UpdateCustomerModel { DisplayName = "Globex", Country = "US" });
            var customer = await client.GetCustomerAsync("globex");

            Assert.Equal("Globex", customer.DisplayName);
        }

        [Fact]
        public async Task Entitlement_CreateThenGet()
        {
            using var client = new CoreClient(_core);

            // The Id is assigned by the service. Reading by that Id must return the same SKU and
            // quantity.
            var created = await client.CreateEntitlementAsync(new EntitlementCreateModel { ProductSKU = "SKU-1", OrderId = "o-1", Quantity = 5 });
            var read = await client.GetEntitlementAsync(created.Id);

            Assert.False(string.IsNullOrEmpty(created.Id));
            Assert.Equal("SKU-1", read.ProductSKU);
            Assert.Equal(5, read.Quantity);
        }

        [Fact]
        public async Task Order_Create()
        {
            using var client = new CoreClient(_core);

            var result = await client.CreateOrderAsync(new OrderCreateModel { OrderId = "o-2", CustomerId = "acme", ContactEmail = "admin@acme.test" });

            Assert.Equal("o-2", result.OrderId);
            Assert.Equal("acme", result.CustomerId);
        }

        [Fact]
        public async Task MissingCustomer_ThrowsCoreExceptionWithStatusAndDetail_OrNullWhenIgnored()
        {
            using var client = new CoreClient(_core);

            // The same missing name is tried twice: once expecting a throw, once with
            // ignoreNotFound expecting null.
            var e = await Assert.ThrowsAsync<CoreException>(() => client.GetCustomerAsync("nobody"));
            var ignored = await client.GetCustomerAsync("nobody", ignoreNotFound: true);

            Assert.Equal(HttpStatusCode.NotFound, e.StatusCode);
            // Detail carries the service's error text, which must name the missing customer.
            Assert.Contains("nobody", e.Detail);
            Assert.Null(ignored);
        }

        [Fact]
        public async Task UnreachableService_ThrowsServiceUnavailable()
        {
            // Port 0 makes the OS choose a free port, which is released right away, so most likely
            // nothing listens on it when the client connects.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var client = new CoreClient($"http://127.0.0.1:{port}/core/");

            // A connection failure, not an HTTP status, must reach the caller as CoreException
            // with reason ServiceUnavailable, status 503 and the fixed message below.
            var e = await Assert.ThrowsAsync<CoreException>(() => client.GetCustomerAsync("acme"));

            Assert.Equal("ServiceUnavailable", e.Reason);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, e.StatusCode);
            Assert.Equal("The requested service is unavailable. Please try again later.", e.Message);
        }

        [Fact]
        public async Task ServiceProfileUser_WithPlusInEmail_IsRemovedByItsExactAddress()
        {
            var handler = new RecordingHandler();
            // RecordingHandler answers every request with an empty 200 and no network, so only the
            // request URI is under test.
            using var client = new CoreClient(_core, handler, true);

            await client.DeleteServiceProfileUserAsync("gold", "ann+ops@acme.test", CancellationToken.None);

            // ParseQueryString decodes a bare + as a space. The address only comes back intact if
            // the client percent-encoded the plus sign.
            Assert.Equal("ann+ops@acme.test", HttpUtility.ParseQueryString(handler.Request.RequestUri.Query)["userEmail"]);
        }

        /// <summary>
        /// Keeps the most recent request and answers 200 with no content.
        /// </summary>
        private sealed class RecordingHandler : HttpMessageHandler
        {
            public HttpRequestMessage Request { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }
    }
}

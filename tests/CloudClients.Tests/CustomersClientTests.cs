/*
 * Exercises CustomersClient in two ways. Against the shared StandIn fixture it covers create, get
 * by name and by org id, listing, delete, and how a 404 becomes a CustomerException. Over a
 * recording message handler, with no network, it checks that a listing filter reaches the query
 * string.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Obrotro.CloudServices.Customers.ApiClient;
using Obrotro.CloudServices.Customers.ApiClient.Models.Customers;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Xunit;

namespace CloudClients.Tests
{
    /// <summary>
    /// The class joins the StandIn collection, so xunit injects that collection's one shared
    /// fixture instance through the constructor.
    /// </summary>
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
            // The list check below expects exactly the two customers created here, so this base
            // path must not be used by other tests.
            using var client = new CustomersClient(_standIn.Url("customers-svc"));

            var acme = await client.CreateCustomerAsync(new CustomerCreateModel { Name = "acme", DisplayName = "Acme Ltd", OrgId = "org-1" });
            await client.CreateCustomerAsync(new CustomerCreateModel { Name = "globex", DisplayName = "Globex", OrgId = "org-2" });

            // The created customer's Id equals its Name.
            Assert.Equal("acme", acme.Id);
            Assert.Equal("Globex", (await client.GetCustomerAsync("globex")).DisplayName);
            Assert.Equal("acme", (await client.GetCustomerByOrgIdAsync("org-1")).Name);
            Assert.Equal(new[] { "acme", "globex" }, (await client.GetCustomersAsync()).Items.Select(c => c.Name));
            Assert.True(await client.DeleteCustomerAsync("acme"));
            // With ignoreNotFound, a missing customer gives null instead of a CustomerException.
            // This is true by name and by org id alike after the delete.
            Assert.Null(await client.GetCustomerAsync("acme", ignoreNotFound: true));
            Assert.Null(await client.GetCustomerByOrgIdAsync("org-1", ignoreNotFound: true));
        }

        [Fact]
        public async Task Missing_customer_throws_CustomerException_with_status_and_detail()
        {
            using var client = new CustomersClient(_standIn.Url("customers-missing"));

            var error = await Assert.ThrowsAsync<CustomerException>(() => client.GetCustomerAsync("nosuch"));

            // The exception carries the HTTP status, and its Detail names the requested path.
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Contains("customers/nosuch", error.Detail);
        }

        [Fact]
        public async Task Listing_with_incomplete_customers_asks_the_service_for_them()
        {
            var handler = new RecordingHandler();
            // The handler answers every request itself, so the base URI is never contacted.
            using var client = new CustomersClient(new Uri("http://127.0.0.1/customers/"), new RequestSettings(), handler);

            await client.GetCustomersAsync(new CustomerFilter { IncludeIncomplete = true });

            // IncludeIncomplete = true must appear in the query as "includeIncomplete=true".
            Assert.Equal("true", HttpUtility.ParseQueryString(handler.Request.RequestUri.Query)["includeIncomplete"]);
        }

        private sealed class RecordingHandler : HttpMessageHandler
        {
            /// <summary>
            /// Holds only the last request sent.
            /// </summary>
            public HttpRequestMessage Request { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                // Every request gets 200 with an empty JSON object.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{}", Encoding.UTF8, "application/json") });
            }
        }
    }
}

/*
 * Tests ServiceClient, the generic JSON client, against the shared server: one test records what a
 * put and a get send, the other checks how a missing resource fails. RecordingHandler, also used
 * by the signing tests, lets the real requests be inspected after they were sent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Xunit;

namespace CloudClients.Tests
{
    [Collection(nameof(StandIn))]
    public class ServiceRuntimeClientTests
    {
        private readonly StandIn _standIn;

        public ServiceRuntimeClientTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Body shape for the JSON put and get; the round trip must carry Value intact.
        /// </summary>
        public class RegistryValue
        {
            public string Name { get; set; }

            public int Value { get; set; }
        }

        [Fact]
        public async Task Put_then_get_sends_the_settings_bearer_token_and_a_transaction_id()
        {
            var handler = new RecordingHandler();
            // The settings supply the bearer token and an extra header that the get below must
            // carry.
            var settings = new RequestSettings { BearerToken = "edge-token", Headers = new[] { new KeyValuePair<string, string>("X-CC-Locale", "en-GB") } };
            using var client = new ServiceClient(_standIn.Url("agenthub/root"), settings, handler);

            await client.PutJsonAsync<RegistryValue, RegistryValue>("registry/values/poll", new RegistryValue { Name = "poll", Value = 30 });
            // Pairing.Of adds a query pair, which appears as "?edge=e1" in the recorded URI.
            var value = await client.GetAsync<RegistryValue>("registry/values/poll", Pairing.Of("edge", "e1"));

            Assert.Equal(30, value.Value);
            // Last() picks the GET; the first recorded request is the PUT.
            var get = handler.Requests.Last();
            Assert.Equal(_standIn.Url("agenthub/root/registry/values/poll?edge=e1"), get.RequestUri.ToString());
            Assert.Equal("CWSAuth bearer=\"edge-token\"", get.Headers.Authorization.ToString());
            Assert.Equal("en-GB", get.Headers.GetValues("X-CC-Locale").Single());
            // Only the presence of the transaction-id header is checked, not its value.
            Assert.True(get.Headers.Contains("X-Cws-TransactionId"));
        }

        [Fact]
        public async Task Missing_resource_throws_HttpResponseException_with_the_status()
        {
            using var client = new ServiceClient(_standIn.Url("agenthub/root"));

            var error = await Assert.ThrowsAsync<HttpResponseException>(() => client.GetAsync<RegistryValue>("registry/values/nosuch"));

            Assert.Equal(HttpStatusCode.NotFound, error.Response.StatusCode);
        }

        /// <summary>
        /// Passes requests on to the network and keeps them for inspection.
        /// </summary>
        internal sealed class RecordingHandler : DelegatingHandler
        {
            /// <summary>
            /// Chaining to a real HttpClientHandler sends each request on to the server after it is
            /// recorded.
            /// </summary>
            public RecordingHandler() : base(new HttpClientHandler())
            {
            }

            public List<HttpRequestMessage> Requests { get; } = new List<HttpRequestMessage>();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The request is stored before sending, so it is kept even if the send fails.
                Requests.Add(request);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}

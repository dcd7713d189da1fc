using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.CloudServices.Trust.Api.Models;
using Xunit;

namespace CloudClients.Tests
{
    [Collection(nameof(StandIn))]
    public class TrustClientTests
    {
        private readonly StandIn _standIn;

        public TrustClientTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Ping_and_client_secret_exchange()
        {
            using var client = new TrustClient(_standIn.Url("trust/root"));

            Assert.True(await client.Ping());
            var tokens = await client.ExchangeSecret("agent-7", "secret");
            Assert.Equal("agent-7", tokens.Principal);
            Assert.False(string.IsNullOrEmpty(tokens.Token));
        }

        [Fact]
        public async Task Registered_key_is_listed_for_the_service_and_its_instance()
        {
            using var client = new TrustClient(_standIn.Url("trust-keys/root"));

            await client.RegisterService(new ServiceRegistrationModel { Service = "agentsvc", Instance = "edge-1", PublicKey = "PUBKEY-1" });

            Assert.Equal(new[] { "PUBKEY-1" }, (await client.GetPublicKeysInfo("agentsvc", "edge-1")).Items);
            Assert.Contains("PUBKEY-1", await client.GetPublicKeys("agentsvc"));
            Assert.Null(await client.GetContactInfo("agentsvc", "edge-1"));
        }

        [Fact]
        public async Task Factory_client_turns_a_missing_registration_into_TrustClientException()
        {
            var settings = new RequestSettings { BearerToken = "admin-token", MaxRetryCount = 0 };
            using var client = new TrustClientFactory().CreateClient(new Uri(_standIn.Url("trust-factory/root")), settings);

            var error = await Assert.ThrowsAsync<TrustClientException>(() => client.UnregisterService("nosuch", "edge-9"));

            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Contains("publicKeys/nosuch/edge-9", error.Detail);
        }
    }
}

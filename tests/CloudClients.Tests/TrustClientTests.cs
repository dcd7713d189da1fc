/*
 * Exercises TrustClient against the shared server: secret exchange and token refresh, service key
 * registration, authorization decisions, and error mapping in a client made by TrustClientFactory.
 * Failures are checked as TrustClientException carrying the HTTP status, successes by the
 * principal, keys or authorization code returned.
 */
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
        public async Task Client_secret_exchange_refuses_a_wrong_secret_and_a_refresh_keeps_the_principal()
        {
            using var client = new TrustClient(_standIn.Url("trust/acme"));

            Assert.True(await client.Ping());
            // A wrong secret for a known client fails with 401 Unauthorized instead of returning
            // tokens.
            var refused = await Assert.ThrowsAsync<TrustClientException>(() => client.ExchangeSecret("agent-7", "wrong"));
            var tokens = await client.ExchangeSecret("agent-7", "secret");
            // Refreshing with the issued token returns a result for the same principal.
            var refreshed = await client.RefreshToken(tokens.Token);

            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("agent-7", tokens.Principal);
            Assert.Equal("agent-7", refreshed.Principal);
            // Appending one character to the token is enough for the refresh to be refused with
            // 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Assert.ThrowsAsync<TrustClientException>(() => client.RefreshToken(tokens.Token + "x"))).StatusCode);
        }

        [Fact]
        public async Task Unregistering_an_instance_takes_its_key_out_of_the_service_list()
        {
            using var client = new TrustClient(_standIn.Url("trust-keys/root"));

            await client.RegisterService(new ServiceRegistrationModel { Service = "agentsvc", Instance = "edge-1", PublicKey = "PUBKEY-1" });
            await client.RegisterService(new ServiceRegistrationModel { Service = "agentsvc", Instance = "edge-2", PublicKey = "PUBKEY-2" });
            // Two instances register under one service, then the first is removed.
            await client.UnregisterService("agentsvc", "edge-1");

            // The service-wide key list keeps only the remaining instance's key.
            Assert.Equal(new[] { "PUBKEY-2" }, await client.GetPublicKeys("agentsvc"));
            Assert.Equal(new[] { "PUBKEY-2" }, (await client.GetPublicKeysInfo("agentsvc", "edge-2")).Items);
            // The removed instance reads as null rather than as an empty list or an error.
            Assert.Null(await client.GetPublicKeys("agentsvc", "edge-1"));
        }

        [Fact]
        public async Task Authorize_answers_from_the_token_the_customer_and_the_mode()
        {
            using var client = new TrustClient(_standIn.Url("trust-auth/acme"));
            var token = (await client.ExchangeSecret("agent-7", "secret")).Token;

            // The header carries the token from the exchange above in the CWSAuth bearer="..."
            // form.
            var ok = await client.Authorize(new AuthorizationModel { Header = "CWSAuth bearer=\"" + token + "\"", Customer = "acme" });
            var otherCustomer = await client.Authorize(new AuthorizationModel { Header = "CWSAuth bearer=\"" + token + "\"", Customer = "globex" });
            var keyRequired = await client.Authorize(new AuthorizationModel { Header = "CWSAuth bearer=\"" + token + "\"", Customer = "acme", Mode = AuthorizationMode.ServiceKey });

            Assert.True(ok.IsAuthorized);
            Assert.Equal(("agent-7", "acme"), (ok.UserId, ok.CustomerId));
            // The client path names "acme"; the same token checked against "globex" yields
            // InvalidCustomer.
            Assert.Equal(AuthorizationCode.InvalidCustomer, otherCustomer.AuthorizationCode);
            // Service-key mode with only a bearer header is refused with InvalidServiceKey even
            // for the right customer.
            Assert.Equal(AuthorizationCode.InvalidServiceKey, keyRequired.AuthorizationCode);
            Assert.False(keyRequired.IsAuthorized);
        }

        [Fact]
        public async Task Factory_client_turns_a_missing_registration_into_TrustClientException()
        {
            var settings = new RequestSettings { BearerToken = "admin-token", MaxRetryCount = 0 };
            using var client = new TrustClientFactory().CreateClient(new Uri(_standIn.Url("trust-factory/root")), settings);

            // Unregistering an instance that was never registered comes back as 404 wrapped in
            // TrustClientException, its detail naming the publicKeys path for that service and
            // instance.
            var error = await Assert.ThrowsAsync<TrustClientException>(() => client.UnregisterService("nosuch", "edge-9"));

            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            Assert.Contains("publicKeys/nosuch/edge-9", error.Detail);
        }
    }
}

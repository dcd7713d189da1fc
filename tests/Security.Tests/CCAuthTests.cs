/*
 * Drives CCAuthHandle through service keys, bearer tokens and access checks. Two static RSA key
 * pairs are used: ServiceRsa is the service's signing key, and TrustRsa signs the RS256 tokens
 * built here. The handle trusts both public keys, published as JWKs with the kids "EdgeService"
 * and "trust". The tests cover a service key bound to its request URL, customer and mode checks on
 * bearer tokens, and permission and scope checks on a policy. A final test validates a token
 * issued by a trust service hosted on a free local port and signed with TrustRsa.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Obrotro.CloudServices.Security.CCAuth;
using Obrotro.CloudServices.Security.CCAuth.Net;
using Obrotro.CloudServices.Security.CCAuth.Security;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.Stubs.CloudServices;
using Xunit;

namespace Security.Tests
{
    /// <summary>064's CCAuthHandle over the stand-in for the native CCAuth SDK.</summary>
    public class CCAuthTests
    {
        /// <summary>
        /// Service keys are bound to this URL, and presenting one for another URL fails.
        /// </summary>
        private const string Url = "http://127.0.0.1:5071/acme/agenthub/edgeservers";
        /// <summary>
        /// Static, so the same key pair backs the handle's configuration and every key or token
        /// made during the class's tests.
        /// </summary>
        private static readonly RSA ServiceRsa = RSA.Create(2048);
        private static readonly RSA TrustRsa = RSA.Create(2048);

        /// <summary>
        /// Base64url without padding: '+' becomes '-', '/' becomes '_' and trailing '=' is dropped,
        /// so "ab+/==" turns into "ab-_".
        /// </summary>
        private static string B64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static string Jwk(string kid, RSA rsa)
        {
            // false exports only the modulus and exponent, the public part of the key.
            var key = rsa.ExportParameters(false);
            // The kid tells the verifier which trusted key to use; "trust" matches the kid in the
            // token header.
            return JsonSerializer.Serialize(new { kty = "RSA", kid, n = B64Url(key.Modulus), e = B64Url(key.Exponent) });
        }

        private static string Token(object claims)
        {
            // The header and claims are each base64url-encoded and joined with a dot. The
            // signature covers the ASCII bytes of that joined text, using SHA-256 with PKCS#1 v1.5
            // padding, which is what RS256 names.
            var content = B64Url(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { alg = "RS256", kid = "trust" }))) + "." + B64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
            return content + "." + B64Url(TrustRsa.SignData(Encoding.ASCII.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        /// <summary>
        /// Re-evaluated on each read: ten minutes ahead of now, in Unix seconds.
        /// </summary>
        private static long Expiry => DateTimeOffset.UtcNow.AddMinutes(10).ToUnixTimeSeconds();

        /// <summary>A handle of the connector's service, signing with its private key (base64 of the XML form, as the
        /// connector stores it) and trusting its own and the token issuer's public keys.</summary>
        private static CCAuthHandle Handle() => new CCAuthHandle(new CCAuthHandleOptions
        {
            ConfigurationOptions = new CCAuthOptions
            {
                ServiceName = "EdgeService",
                ServiceInstanceId = "edge-1",
                SigningKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(ServiceRsa.ToXmlString(true))),
                TrustPublicKeys = "{\"keys\":[" + Jwk("EdgeService", ServiceRsa) + "," + Jwk("trust", TrustRsa) + "]}"
            }
        });

        [Fact]
        public void ServiceKey_CreatedForARequest_ValidatesAsTheService()
        {
            using var handle = Handle();
            var request = new RequestMessage { Method = RequestMethod.Post, Uri = Url };

            var serviceKey = handle.CreateServiceKey(request);
            // The header carries only the service key, so parsing it yields a null bearer token
            // and the same key back.
            var header = handle.CreateAuthorizationHeader(null, serviceKey);
            handle.ParseAuthorizationHeader(header, out var bearer, out var parsedKey);
            var result = handle.ValidateIdentity(header, request, new IdentityValidationContext());

            Assert.Null(bearer);
            Assert.Equal(serviceKey, parsedKey);
            Assert.Equal("edge-1", handle.DecodeServiceKey(serviceKey).InstanceId);
            Assert.Equal(AuthorizationCode.Ok, result.AuthorizationCode);
            Assert.Equal("EdgeService", result.ServiceName);
        }

        [Fact]
        public void ServiceKey_PresentedForAnotherUrl_IsInvalid()
        {
            using var handle = Handle();
            var header = handle.CreateAuthorizationHeader(null, handle.CreateServiceKey(new RequestMessage { Uri = Url }));

            // A key created for Url is presented with a request for Url plus "/other", so the URL
            // check rejects it.
            var result = handle.ValidateIdentity(header, new RequestMessage { Uri = Url + "/other" }, new IdentityValidationContext());

            Assert.Equal(AuthorizationCode.InvalidServiceKey, result.AuthorizationCode);
        }

        [Fact]
        public async Task BearerToken_ValidatedAsync_CarriesTheUserClaims()
        {
            using var handle = Handle();
            // The expected UserId comes from the oid claim, not from sub.
            var token = Token(new { sub = "u1", oid = "oid-1", upn = "ann@acme.example", customers = new[] { "acme" }, exp = Expiry });

            var result = await handle.ValidateIdentityAsync(handle.CreateAuthorizationHeader(token, null),
                new IdentityValidationContext { CustomerId = "acme", FetchUserClaims = true });

            Assert.Equal(AuthorizationCode.Ok, result.AuthorizationCode);
            Assert.Equal("oid-1", result.UserId);
            Assert.Equal("ann@acme.example", result.UserClaims.Upn);
        }

        [Fact]
        public void BearerToken_OfAnotherCustomer_IsInvalidCustomer()
        {
            using var handle = Handle();
            // The customers claim does not contain the customer being validated.
            var token = Token(new { sub = "u1", customers = new[] { "other" }, exp = Expiry });

            var result = handle.ValidateIdentity(handle.CreateAuthorizationHeader(token, null), new IdentityValidationContext { CustomerId = "acme" });

            Assert.Equal(AuthorizationCode.InvalidCustomer, result.AuthorizationCode);
        }

        [Fact]
        public void ServiceKeyMode_WithABearerOnlyHeader_IsInvalidServiceKey()
        {
            using var handle = Handle();
            var token = Token(new { sub = "u1", customers = new[] { "acme" }, exp = Expiry });

            // ServiceKey mode requires a service key, so a header with only a bearer token fails;
            // the sub claim is still read from the token.
            var result = handle.ValidateIdentity(handle.CreateAuthorizationHeader(token, null), new IdentityValidationContext { AuthorizationMode = AuthorizationMode.ServiceKey });

            Assert.Equal(AuthorizationCode.InvalidServiceKey, result.AuthorizationCode);
            Assert.Equal("u1", result.Sub);
        }

        [Fact]
        public void CheckAccess_GrantsOnlyATokenHoldingThePolicysPermissionsForTheCustomer()
        {
            using var handle = Handle();
            // The {customer} placeholder in the scope is filled with the given customer id, which
            // yields "customer:acme" as checked below.
            var policy = handle.GetRequiredPolicy(new AccessPolicy { Permissions = new List<string> { "edgeservers.write" }, Scopes = new List<string> { "customer:{customer}" } }, "acme");
            var allowed = Token(new { sub = "u1", customers = new[] { "acme" }, permissions = new[] { "edgeservers.write" }, scopes = new[] { "customer:acme" }, exp = Expiry });
            // This token has the same scope but lacks the write permission the policy requires, so
            // access is refused.
            var readOnly = Token(new { sub = "u2", customers = new[] { "acme" }, permissions = new[] { "edgeservers.read" }, scopes = new[] { "customer:acme" }, exp = Expiry });

            Assert.Equal(new[] { "customer:acme" }, policy.Scopes);
            Assert.True(handle.CheckAccess(policy, new AccessQueryContext { CustomerId = "acme", BearerToken = allowed }));
            Assert.False(handle.CheckAccess(policy, new AccessQueryContext { CustomerId = "acme", BearerToken = readOnly }));
        }

        [Fact]
        public async Task BearerToken_IssuedByTheCloudTrustStandIn_ValidatesForItsCustomerOnly()
        {
            // Port 0 picks a free port, and BaseAddress later reads the real address. The service
            // signs with TrustRsa's private key, so its tokens are verified by the public key the
            // handle trusts.
            var app = CloudServicesStandIn.Start("http://127.0.0.1:0", "--Trust:Clients:agent-7=secret",
                "--Trust:SigningKey=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(TrustRsa.ToXmlString(true))));
            try
            {
                using var trust = new TrustClient(new Uri(CloudServicesStandIn.BaseAddress(app), "acme").ToString());
                var token = (await trust.ExchangeSecret("agent-7", "secret")).Token;
                using var handle = Handle();

                var acme = handle.ValidateIdentity(handle.CreateAuthorizationHeader(token, null), new IdentityValidationContext { CustomerId = "acme" });
                var other = handle.ValidateIdentity(handle.CreateAuthorizationHeader(token, null), new IdentityValidationContext { CustomerId = "globex" });

                // The registered client id, agent-7, becomes the user id of the validated token.
                Assert.Equal((AuthorizationCode.Ok, "agent-7"), (acme.AuthorizationCode, acme.UserId));
                Assert.Equal(AuthorizationCode.InvalidCustomer, other.AuthorizationCode);
            }
            finally
            {
                // Stopping and disposing in finally shuts the hosted service down even when an
                // assertion fails.
                await app.StopAsync();
                await app.DisposeAsync();
            }
        }
    }
}

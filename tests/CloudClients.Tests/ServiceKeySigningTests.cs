/*
 * Checks the service-key side of the clients: signing outgoing requests with an RSA private key,
 * and obtaining a proof of identity from the trust service. The first test captures the real
 * request through RecordingHandler and verifies its signature with the matching public key; the
 * second registers the public key, then polls the factory-made proof client until a proof arrives.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Registry.Api.Clients;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.CloudServices.Trust.Api.Models;
using Xunit;

namespace CloudClients.Tests
{
    [Collection(nameof(StandIn))]
    public class ServiceKeySigningTests
    {
        private readonly StandIn _standIn;

        public ServiceKeySigningTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Signed_request_carries_a_CWSAuth_service_key_that_verifies_with_the_public_key()
        {
            // A fresh 2048-bit key pair per test; its private XML form, UTF-8 encoded and then
            // base64, is passed as the signing key.
            using var rsa = RSA.Create(2048);
            var signingKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(true)));
            // Seeding the master terms gives the signed GET a document to return, so the call
            // succeeds.
            await _standIn.Seed("registry-signed/mastertermsofservice", "{\"version\":\"1\"}");
            var handler = new ServiceRuntimeClientTests.RecordingHandler();
            using var http = new HttpClient(handler) { BaseAddress = new Uri(_standIn.Url("registry-signed")) };
            using var client = new RegistryCustomerTermsOfServiceClient(http);
            // The service name and instance id set here reappear as fields 4 and 5 of the signed
            // header.
            client.WithServiceSigning("agentsvc", signingKey).WithInstanceId("edge-1");

            await client.GetMasterTermsOfService();

            var request = handler.Requests[0];
            Assert.Equal("CWSAuth", request.Headers.Authorization.Scheme);
            var parameter = request.Headers.Authorization.Parameter;
            Assert.StartsWith("service=\"", parameter);
            // Substring(9) drops the 9-character prefix service=" and TrimEnd the closing quote;
            // the rest is base64 of UTF-8 text split on ';' into the fields checked below.
            var fields = Encoding.UTF8.GetString(Convert.FromBase64String(parameter.Substring(9).TrimEnd('"'))).Split(';');
            Assert.Equal(new[] { "CC-RSA-SHA256-2", "agentsvc", "edge-1" }, new[] { fields[0], fields[4], fields[5] });
            // The signature in field 3 covers the absolute request URI, field 1 and field 2 joined
            // by newlines, verified as SHA-256 with PKCS#1 v1.5 padding.
            var signed = Encoding.UTF8.GetBytes(request.RequestUri.AbsoluteUri + "\n" + fields[1] + "\n" + fields[2]);
            Assert.True(rsa.VerifyData(signed, Convert.FromBase64String(fields[3]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public async Task Proof_of_identity_is_fetched_from_trust_for_the_signing_service_and_handed_out_as_base64_json()
        {
            using var rsa = RSA.Create(2048);
            var publicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(false)));
            // The public-only XML of the same key, in the same encoding, is registered before the
            // proof client is created.
            using (var trust = new TrustClient(_standIn.Url("trust-poi/root")))
            {
                await trust.RegisterService(new ServiceRegistrationModel { Service = "agentsvc", Instance = "edge-1", PublicKey = publicKey });
            }

            var proofClient = ProofOfIdentityClientFactory.GetOrCreate(_standIn.Url("trust-poi/root"), "agentsvc",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(true))), "edge-1");

            // The first Get returns an empty string, so the caller has to wait for the proof to
            // arrive.
            Assert.Equal(string.Empty, proofClient.Get());
            var proof = string.Empty;
            // Polls every 50 ms up to 100 times, about five seconds, before the parse below would
            // fail on an empty string.
            for (var i = 0; i < 100 && proof.Length == 0; i++)
            {
                await Task.Delay(50);
                proof = proofClient.Get();
            }

            using var json = JsonDocument.Parse(Convert.FromBase64String(proof));
            Assert.Equal("agentsvc", json.RootElement.GetProperty("service").GetString());
            Assert.Equal("edge-1", json.RootElement.GetProperty("instanceId").GetString());
            Assert.Equal(publicKey, json.RootElement.GetProperty("publicKeys").GetProperty("items")[0].GetString());
            // The expiration is in Unix seconds and must lie in the future.
            Assert.True(json.RootElement.GetProperty("expiration").GetInt64() > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }
}

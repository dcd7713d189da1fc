/*
 * Tests the identity management client against a LocalHttpEndpoint: each test checks the method,
 * path and query, headers and body that one call produces, and how the canned JSON reply maps into
 * the result. One test instead runs calls in sequence against the in-process app from
 * CloudServicesStandIn, so that paging tokens and cache reads go through real state. Another test
 * shows which calls turn a 404 into an empty result and which throw.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Obrotro.IdentityManagement.Client;
using Obrotro.IdentityManagement.Client.Models.Cache;
using Obrotro.IdentityManagement.Client.Models.Customers;
using Obrotro.IdentityManagement.Client.Models.Principals;
using Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals;
using Obrotro.IdentityManagement.Context;
using Obrotro.IdentityManagement.Interfaces;
using Obrotro.Stubs.CloudServices;
using Xunit;

namespace Identity.Tests
{
    public class ClientTests
    {
        private const string BasicIdSecret = "Basic aWQ6c2VjcmV0"; // "id:secret"

        /// <summary>
        /// Sets fixed credentials and a fixed TransactionId, which the header assertions compare
        /// against; the cast to IdentityManagementClient fails if the factory returns any other
        /// implementation.
        /// </summary>
        private static IIdentityManagementClient NewClient(LocalHttpEndpoint endpoint)
        {
            var client = new IdentityManagementClientFactory().CreateClient(new IdentityManagementClientSettings
            {
                ServiceUrl = endpoint.Url,
                ClientId = "id",
                ClientSecret = "secret"
            });
            ((IdentityManagementClient)client).TransactionId = "tests:127.0.0.1:1";
            return client;
        }

        [Fact]
        public async Task GetAllCustomers_SendsPagingQueryAndClientCredentials()
        {
            // The responder ignores the request and always answers 200, so one call checks both
            // how the request is built and how the reply is read.
            using (var endpoint = new LocalHttpEndpoint(r => (200, "{\"customers\":[{\"cust_id\":\"c2\",\"name\":\"Two\"}],\"nextToken\":\"t2\"}")))
            {
                var result = await NewClient(endpoint).GetAllCustomers("c1", 50, "t1");

                var request = Assert.Single(endpoint.Requests);
                Assert.Equal("GET", request.Method);
                // The three arguments become cust_id, take and nextToken in that order, and the
                // JSON key nextToken comes back as NextToken.
                Assert.Equal("/customers/all?cust_id=c1&take=50&nextToken=t1", request.PathAndQuery);
                Assert.Equal(BasicIdSecret, request.Headers["Authorization"]);
                Assert.Equal("tests:127.0.0.1:1", request.Headers[IdentityManagementClient.TransactionIdHeader]);
                Assert.Equal("Two", result.Result.customers.Single().name);
                Assert.Equal("t2", result.Result.NextToken);
            }
        }

        [Fact]
        public async Task CreatePrincipal_PostsModel_AndReadsPrincipal()
        {
            // Answers 201 rather than 200, so the client must treat 201 as success.
            using (var endpoint = new LocalHttpEndpoint(r => (201, "{\"sub\":\"s1\",\"aliases\":[{\"type\":\"system\",\"alias\":\"GALNOZO:7\"}]}")))
            {
                var model = new PrincipalCreateModel
                {
                    aliases = new[] { new PrincipalAliasModel { type = PrincipalAliasType.System, alias = "GALNOZO:7" } }
                };

                var result = await NewClient(endpoint).CreatePrincipal(model);

                var request = Assert.Single(endpoint.Requests);
                Assert.Equal("POST /principals", request.Method + " " + request.PathAndQuery);
                Assert.Equal("GALNOZO:7", (string)JObject.Parse(request.Body)["aliases"][0]["alias"]);
                Assert.Equal("s1", result.Result.sub);
                Assert.Equal("system", result.Result.aliases.Single().type);
            }
        }

        [Fact]
        public async Task GetTokenByUsernameAndPassword_PostsPasswordGrantWithSessionHeaders()
        {
            using (var endpoint = new LocalHttpEndpoint(r => (200, "{\"access_token\":\"at\",\"token_type\":\"Bearer\",\"expires_in\":3600}")))
            {
                // Both session headers come from this context; RegionSessionId is built from the
                // local region and SessionId, as CoreTests shows.
                var context = new ObrotroRequestContext(localRegion: "eu");

                var result = await NewClient(endpoint).GetTokenByUsernameAndPassword("u@example.com", "pw", "openid", context: context);

                var request = Assert.Single(endpoint.Requests);
                Assert.Equal("POST /core/connect/token", request.Method + " " + request.PathAndQuery);
                // Form-encoded in the order username, password, scope, grant_type, client_id, with
                // '@' escaped as %40; client_id is sent in the body as well as in the Basic
                // header.
                Assert.Equal("username=u%40example.com&password=pw&scope=openid&grant_type=password&client_id=id", request.Body);
                Assert.Equal(BasicIdSecret, request.Headers["Authorization"]);
                Assert.Equal(context.RegionSessionId, request.Headers[IdentityManagementClient.RegionSessionIdHeader]);
                Assert.Equal(context.SessionId.ToString(), request.Headers[IdentityManagementClient.AthenaSessionIdHeader]);
                Assert.Equal("at", result.Result.access_token);
                Assert.Equal(3600, result.Result.expires_in);
            }
        }

        [Fact]
        public async Task CreateServicePrincipal_ReturnsIdAndFirstSecret()
        {
            using (var endpoint = new LocalHttpEndpoint(r => (200, "{\"id\":\"sp1\",\"secret\":\"sec\",\"expires_on\":1700000000}")))
            {
                var result = await NewClient(endpoint).CreateServicePrincipal(
                    new CreateServicePrincipalRequest { Id = "sp1", ExpiresOn = 1700000000 }, CancellationToken.None);

                var request = Assert.Single(endpoint.Requests);
                Assert.Equal("POST /serviceprincipals", request.Method + " " + request.PathAndQuery);
                // The exact string pins snake_case names, key order and compact output, and shows
                // that the unset Secret is left out.
                Assert.Equal("{\"id\":\"sp1\",\"expires_on\":1700000000}", request.Body);
                Assert.Equal("sp1", result.Result.Id);
                Assert.Equal("sec", result.Result.Secret);
                // ExpiresOn is unsigned, so the expected value needs the UL suffix.
                Assert.Equal(1700000000UL, result.Result.ExpiresOn);
            }
        }

        [Fact]
        public async Task CreatedCustomersAreListedPageByPage_AndCacheItemsReadBack_OnTheCloudStandIn()
        {
            // Started outside the try so that the finally stops and disposes an app that really
            // started, even when an assertion fails.
            var app = CloudServicesStandIn.Start();
            try
            {
                var client = new IdentityManagementClientFactory().CreateClient(new IdentityManagementClientSettings
                {
                    ServiceUrl = new Uri(CloudServicesStandIn.BaseAddress(app), "identity").ToString(), ClientId = "id", ClientSecret = "secret"
                });

                // The app returns the name "acme" as its cust_id, and the paging assertions below
                // rely on that.
                Assert.Equal("acme", (await client.CreateCustomer(new CustomerCreateModel { name = "acme" })).Result.cust_id);
                await client.CreateCustomer(new CustomerCreateModel { name = "globex" });
                // With take 1, the first page holds acme and a token; the second call, given that
                // token, holds globex and a null NextToken because it is the last page.
                var first = await client.GetAllCustomers(null, 1, null);
                var second = await client.GetAllCustomers(null, 1, first.Result.NextToken);
                // Two keys go in the same cache, and they are read back in reverse order, so the
                // lookup has to be by key and not by position.
                await client.SetCacheItem("sessions", "s1", new SetCacheItemModel { data = "one" });
                await client.SetCacheItem("sessions", "s2", new SetCacheItemModel { data = "two" });

                Assert.Equal("acme", first.Result.customers.Single().name);
                Assert.Equal("globex", second.Result.customers.Single().cust_id);
                Assert.Null(second.Result.NextToken);
                Assert.Equal("two", (await client.GetCacheItem("sessions", "s2")).Result.data);
                Assert.Equal("one", (await client.GetCacheItem("sessions", "s1")).Result.data);
            }
            finally
            {
                await app.StopAsync();
                await app.DisposeAsync();
            }
        }

        [Fact]
        public async Task NotFound_IsEmptyResultOnlyWhereTheCallAllowsIt_ElseActorServiceException()
        {
            // Every request gets a 404 with a plain-text body.
            using (var endpoint = new LocalHttpEndpoint(r => (404, "no such thing")))
            {
                var client = NewClient(endpoint);

                // CreateServicePrincipal turns the 404 into a result with null Result, while
                // GetAllCustomers throws ActorServiceException carrying the status and the raw
                // body as its message.
                var empty = await client.CreateServicePrincipal(new CreateServicePrincipalRequest { Id = "sp1" }, CancellationToken.None);
                var error = await Assert.ThrowsAsync<ActorServiceException>(() => client.GetAllCustomers(null, 0, null));

                Assert.Null(empty.Result);
                Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
                Assert.Equal("no such thing", error.Message);
                // With a null cust_id, take 0 and a null token, no query string is sent at all, so
                // zero and null arguments are left out.
                Assert.Equal("/customers/all", endpoint.Requests.Last().PathAndQuery);
            }
        }
    }
}

/*
 * Exercises AgentHubClient over HTTP against the service that StandInFixture starts, with a new
 * client in each test. Every test in the class shares one fixture and so one RouteStore. Some
 * tests create state through client calls and read it back. Others write JSON straight into
 * RouteStore under the agenthub/acme/ routes and check what the client parses from it. Failed
 * calls are expected to surface as HttpResponseException carrying the HttpResponseMessage, so
 * status and body are read from its Response. One test puts a recording DelegatingHandler in the
 * pipeline to inspect outgoing headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentHub.ApiClient.Registry;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Xunit;

namespace CoreClients.Tests
{
    /// <summary>
    /// 007's AgentHubClient against the stand-in, as 012, 026 and 027 call it.
    /// </summary>
    public class AgentHubClientTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// IClassFixture hands the same fixture instance to every test in this class, so data
        /// stored by one test is still in RouteStore for the others.
        /// </summary>
        private readonly StandInFixture _standIn;
        private readonly string _hub;

        public AgentHubClientTests(StandInFixture standIn)
        {
            _standIn = standIn;
            // Resolving against the base address appends agenthub/acme/. The trailing slash keeps
            // acme as a directory segment, so a path later resolved against _hub is added after it
            // and does not replace it.
            _hub = new Uri(standIn.BaseAddress, "agenthub/acme/").ToString();
        }

        [Fact]
        public async Task EdgeServers_CreatedListedAndUpdated_NonGuidIdRefused()
        {
            using var client = new AgentHubClient(_hub);
            var ids = new[] { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };

            // Each create must echo back the Id it was given.
            foreach (var id in ids)
                Assert.Equal(id, (await client.CreateEdgeServersAsync(new EdgeServerCreateModel { Id = id, Fqdn = "conn.acme.test", Location = "loc1", CurrentVersion = "1.0.0.0" })).Id);
            // The update sends only DisableUpgrade. The assertions below show that Location from
            // the create survives the update and that the flag reads back as UpgradeDisabled.
            var updated = await client.UpdateEdgeServersAsync(ids[0], new EdgeServerUpdateModel { DisableUpgrade = true }, CancellationToken.None);
            var read = await client.GetEdgeServerAsync(ids[0], CancellationToken.None);
            var listed = await client.GetEdgeServersListAsync(CancellationToken.None);
            // "edge-1" is not a GUID. The service answers 400, and the client raises that as
            // HttpResponseException instead of returning a model.
            var refused = await Assert.ThrowsAsync<HttpResponseException>(() => client.CreateEdgeServersAsync(new EdgeServerCreateModel { Id = "edge-1", Fqdn = "conn.acme.test" }));

            Assert.Equal((ids[0], "loc1"), (updated.Id, updated.Location));
            Assert.Equal(("conn.acme.test", true), (read.Fqdn, read.UpgradeDisabled));
            // Both sides are sorted because only the content of the listing is asserted, not its
            // order.
            Assert.Equal(ids.OrderBy(i => i), listed.Select(e => e.Id).OrderBy(i => i));
            Assert.Equal(HttpStatusCode.BadRequest, refused.Response.StatusCode);
        }

        [Fact]
        public async Task UtcTimeAndLogQueue_AreAnsweredForTheCustomer()
        {
            using var client = new AgentHubClient(_hub);

            var time = await client.UtcTimeAsync();
            var queue = await client.GetLogQueueConnectionAsync();

            // A one-minute window either side of the local clock tolerates small clock skew and
            // slow runs.
            Assert.InRange(time, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
            Assert.Contains("acme", queue.QueueName);
            Assert.StartsWith("Endpoint=sb://127.0.0.1/;", queue.ConnectionString);
        }

        [Fact]
        public async Task Messages_GetQueuedAndPostStatus()
        {
            using var client = new AgentHubClient(_hub);
            var id = Guid.NewGuid().ToString();
            // The message is seeded directly at the route the client reads, with its type written
            // as the integer value of MessageType.Reboot. This checks that the client maps the
            // number back to the enum.
            _standIn.Store.Put($"agenthub/acme/edgeservers/{id}/messages",
                "{\"edgeServerMessages\":[{\"id\":\"" + Guid.NewGuid() + "\",\"edgeServerId\":\"" + id + "\",\"type\":" + (int)MessageType.Reboot + "}]}");

            var queued = await client.GetMessages(new GetMessagesRequest { EdgeServerId = id });
            var messageId = Guid.NewGuid();
            // The reply must echo the MessageId and Information that were sent.
            var reply = await client.PostEdgeServersMessagesAsync(new EdgeServerMessageRequest { EdgeServerId = id, MessageId = messageId, Information = "idle" });

            Assert.Equal(MessageType.Reboot, queued.EdgeServerMessages.Single().Type);
            Assert.Equal(messageId, reply.MessageId);
            Assert.Equal("idle", reply.Information);
        }

        [Fact]
        public async Task HealthData_Post()
        {
            using var client = new AgentHubClient(_hub);
            var id = Guid.NewGuid().ToString();

            var posted = await client.PostHealthDataAsync(new ConnectorHealthDataModel { EdgeServerId = id, IsConnected = true }, CancellationToken.None);

            Assert.True(posted);
            // Each posted record is stored as a child of edgeservers/healthdata. Finding one whose
            // JSON contains this id shows that the post reached the store.
            Assert.Contains(_standIn.Store.Children("agenthub/acme/edgeservers/healthdata"), json => json.Contains(id));
        }

        [Fact]
        public async Task RegistryValue_SetThenGet()
        {
            using var client = new AgentHubClient(_hub);
            var id = Guid.NewGuid().ToString();
            const string key = @"Software\Obrotro\CloudServices\AgentFoundation";

            // Set and get use the same hive, key and name. The later get with Name "Other" on the
            // same key checks that an unset value answers 404 rather than an empty result.
            await client.SetRegistryValueAsync("acme", id, new EdgeServeRegistrySetValueModel { RegistryHive = "HKLM", Key = key, Name = "Mode", ValueKind = "String", Value = "lhc" });
            var read = await client.GetRegistryValueAsync("acme", id, new EdgeServeRegistryGetValueModel { RegistryHive = "HKLM", Key = key, Name = "Mode" });
            var other = await Assert.ThrowsAsync<HttpResponseException>(() => client.GetRegistryValueAsync("acme", id, new EdgeServeRegistryGetValueModel { RegistryHive = "HKLM", Key = key, Name = "Other" }));

            // The value comes back as a System.Text.Json JsonElement, so it is cast before
            // GetString.
            Assert.Equal("lhc", ((JsonElement)read.Value).GetString());
            Assert.Equal(HttpStatusCode.NotFound, other.Response.StatusCode);
        }

        [Fact]
        public async Task SettingsForm_SignsWithServiceKeyAndCarriesTransactionId()
        {
            // The process list is seeded so the call has something to return. The assertions are
            // mainly about the request that was sent.
            _standIn.Store.Put("agenthub/acme/agentprocesses/1", "{\"id\":\"1\",\"name\":\"Obrotro_Csg_Agent\",\"serviceName\":\"ObrotroAgent\"}");
            // A throwaway 2048-bit key. Its private XML form, UTF-8 encoded and then base64
            // encoded, is passed as SigningKey.
            using var rsa = RSA.Create(2048);
            var recorder = new RecordingHandler();
            var settings = new RequestSettings
            {
                ServiceKeyParameters = new ServiceKeyParameters
                {
                    InstanceId = "edge-1",
                    ServiceName = "EdgeService",
                    SigningKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(true)))
                },
                IncomingHeaders = new IncomingHeaders { TransactionId = "tx-42" }
            };

            // The RecordingHandler is passed to this constructor, so each request goes through the
            // recorder before reaching the real HttpClientHandler.
            using var client = new AgentHubClient(new Uri(_hub), settings, recorder, true);
            var processes = await client.GetAgentProcessesAsync(CancellationToken.None);

            Assert.Equal("ObrotroAgent", processes.Items.Single().ServiceName);
            // Single() also asserts that GetAgentProcessesAsync sent exactly one request.
            var sent = recorder.Requests.Single();
            // The Authorization header must use the CWSAuth scheme with a parameter starting
            // "service=". The transaction id must be forwarded under the header name given by
            // IncomingHeaders.TransactionIdHeader.
            Assert.Equal("CWSAuth", sent.Headers.Authorization.Scheme);
            Assert.StartsWith("service=", sent.Headers.Authorization.Parameter);
            Assert.Equal("tx-42", sent.Headers.GetValues(IncomingHeaders.TransactionIdHeader).Single());
        }

        [Fact]
        public async Task NotFound_ThrowsHttpResponseException_WithStatusAndBody()
        {
            using var client = new AgentHubClient(_hub);

            // No server with this id is created or seeded, so the lookup gets 404.
            var e = await Assert.ThrowsAsync<HttpResponseException>(() => client.GetEdgeServerAsync("no-such-server", CancellationToken.None));

            Assert.Equal(HttpStatusCode.NotFound, e.Response.StatusCode);
            // The body is still readable from the exception and must name the requested id.
            Assert.Contains("no-such-server", await e.Response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Records each outgoing request and passes it on to a real HttpClientHandler, so the call
        /// still reaches the service.
        /// </summary>
        private sealed class RecordingHandler : DelegatingHandler
        {
            public RecordingHandler() : base(new HttpClientHandler()) { }

            public List<HttpRequestMessage> Requests { get; } = new List<HttpRequestMessage>();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The request is added before sending, so it is captured even if sending fails.
                Requests.Add(request);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}

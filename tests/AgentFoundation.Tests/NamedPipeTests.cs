/*
 * Starts a NamedPipeServer and one or two NamedPipeClient objects under random names and checks
 * request and reply in both directions. A client request is answered by a server handler, and a
 * server broadcast is answered by the handlers of each connected client. The last test covers a
 * message type that has no handler. Handlers answer by changing the message they receive, and the
 * tests expect those changes to come back in the reply.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Xunit;

namespace AgentFoundation.Tests
{
    /// <summary>The two-pipe message server and client exchanging protobuf messages.</summary>
    public class NamedPipeTests
    {
        /// <summary>
        /// Handles exactly one message type and writes its answer into the received message through
        /// the callback.
        /// </summary>
        private sealed class Handler : IMessageHandler
        {
            private readonly MessageType _type;
            private readonly Action<Message> _answer;

            public Handler(MessageType type, Action<Message> answer)
            {
                _type = type;
                _answer = answer;
            }

            /// <summary>
            /// Only an exact type match counts; any other type finds no handler here.
            /// </summary>
            public bool CanHandle(MessageType messageType) => messageType == _type;

            public Task HandleMessage(Message message)
            {
                _answer(message);
                return Task.CompletedTask;
            }
        }

        private static async Task<(NamedPipeServer Server, NamedPipeClient Client)> ConnectAsync(IMessageHandler[] serverHandlers, IMessageHandler[] clientHandlers)
        {
            // Eight hex characters of a Guid give each test its own pipe names, so tests never
            // connect to each other's server. The socket files go under the per-run
            // OBROTRO_PIPE_ROOT folder.
            var name = Guid.NewGuid().ToString("N").Substring(0, 8);
            var server = new NamedPipeServer("server" + name, serverHandlers);
            // The server is started before the client is built, and the client is given the
            // server's name to connect to.
            await server.StartAsync(CancellationToken.None);
            var client = new NamedPipeClient("server" + name, "client" + name, clientHandlers, null, 10);
            await client.StartAsync(CancellationToken.None);
            return (server, client);
        }

        [Fact]
        public async Task Client_GetCloudConfiguration_IsAnsweredByServerHandler()
        {
            // The handler turns ServiceName "x" into CustomerName "customer-x", which the reply
            // must then carry.
            var answer = new Handler(MessageType.GetCloudConfiguration, m => m.GetCloudConfiguration.CustomerName = "customer-" + m.GetCloudConfiguration.ServiceName);
            var (server, client) = await ConnectAsync(new IMessageHandler[] { answer }, Array.Empty<IMessageHandler>());
            using (server)
            using (client)
            {
                var reply = await client.GetCloudConfigurationAsync(new Message
                {
                    MessageId = "request-1",
                    MessageType = MessageType.GetCloudConfiguration,
                    GetCloudConfiguration = new GetCloudConfiguration { Request = Request.CustomerName, ServiceName = "x" },
                });

                // The reply keeps the request's MessageId, which is how the caller matches an
                // answer to its request.
                Assert.Equal("request-1", reply.MessageId);
                Assert.Equal("customer-x", reply.GetCloudConfiguration.CustomerName);
            }
        }

        [Fact]
        public async Task Server_Broadcast_IsAnsweredByClientHandler()
        {
            var answer = new Handler(MessageType.HealthData, m => m.HealthDataResults = new HealthDataResults { Results = { new HealthDataResult { Identifier = "messages", Alert = true } } });
            var (server, client) = await ConnectAsync(Array.Empty<IMessageHandler>(), new IMessageHandler[] { answer });
            using (server)
            using (client)
            {
                // A broadcast returns one reply per connected client; only one client is connected
                // here, hence Single.
                var replies = (await server.BroadcastMessageAsync(new Message { MessageId = "health", MessageType = MessageType.HealthData })).ToList();

                var reply = Assert.Single(replies);
                Assert.Equal("messages", reply.HealthDataResults.Results.Single().Identifier);
            }
        }

        [Fact]
        public async Task Server_Broadcast_ToTwoClients_SendsEachItsOwnId()
        {
            var name = Guid.NewGuid().ToString("N").Substring(0, 8);
            var answer = new Handler(MessageType.HealthData, m => { });
            using var server = new NamedPipeServer("server" + name, Array.Empty<IMessageHandler>(), 2);
            await server.StartAsync(CancellationToken.None);
            using var first = new NamedPipeClient("server" + name, "first" + name, new IMessageHandler[] { answer }, null, 10);
            await first.StartAsync(CancellationToken.None);
            using var second = new NamedPipeClient("server" + name, "second" + name, new IMessageHandler[] { answer }, null, 10);
            await second.StartAsync(CancellationToken.None);

            var replies = (await server.BroadcastMessageAsync(new Message { MessageId = "health", MessageType = MessageType.HealthData })).ToList();

            // The test expects each reply id to be the broadcast id, "_" and that client's name,
            // e.g. "health_first1a2b3c4d". Sorting makes the check independent of reply order; a
            // null reply shows up as a null id and fails the match.
            Assert.Equal(new[] { "health_first" + name, "health_second" + name }, replies.Select(r => r?.MessageId).OrderBy(id => id));
        }

        [Fact]
        public async Task Request_WithoutHandler_GetsErrorReply()
        {
            var (server, client) = await ConnectAsync(Array.Empty<IMessageHandler>(), Array.Empty<IMessageHandler>());
            using (server)
            using (client)
            {
                // With no server handler, PingAsync returns the error text rather than throwing.
                var text = await client.PingAsync(new Message { MessageId = "ping-1", MessageType = MessageType.Ping });

                Assert.Equal("No handler found for message type Ping", text);
                // GetCloudConfigurationAsync reacts to the same missing handler by throwing
                // InvalidOperationException instead of returning text.
                await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetCloudConfigurationAsync(new Message { MessageId = "x", MessageType = MessageType.GetCloudConfiguration }));
            }
        }
    }
}

/*
 * A client registers with an IMessaging service hosted on a named pipe, answers requests that the
 * service sends back through the session's callback channel, and deregisters when disposed.
 * WatchDogMessaging stores each incoming message together with the callback channel of the session
 * that sent it. The test takes these pairs in arrival order with Next and uses the channel to call
 * into the client. HealthNotifier supplies one fixed result, which the client is expected to relay
 * in its HealthData reply. The host is opened before Connect and closed in finally, which frees
 * the fixed pipe address for later tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData;
using Xunit;

namespace OnPremise.Tests
{
    /// <summary>An agent plug-in's AgentMessagingClient talking to the watchdog's messaging endpoint over net.pipe.</summary>
    public class MessagingTests
    {
        private sealed class WatchDogMessaging : IMessaging
        {
            /// <summary>
            /// Unbounded and thread-safe, because SendMessage runs on a WCF thread while the test
            /// thread takes items out.
            /// </summary>
            public BlockingCollection<(AgentMessage Message, IMessagingCallback Callback)> Received { get; } =
                new BlockingCollection<(AgentMessage, IMessagingCallback)>();

            public Task SendMessage(AgentMessage message)
            {
                // OperationContext.Current is only set while the operation runs, so the callback
                // channel has to be captured here rather than later on the test thread.
                Received.Add((message, OperationContext.Current.GetCallbackChannel<IMessagingCallback>()));
                return Task.CompletedTask;
            }

            public (AgentMessage Message, IMessagingCallback Callback) Next()
            {
                // The timeout fails the test after ten seconds instead of blocking forever when
                // the client never sends anything.
                Assert.True(Received.TryTake(out var item, TimeSpan.FromSeconds(10)), "no message reached the watchdog");
                return item;
            }
        }

        private sealed class HealthNotifier : MessageNotifier
        {
            public override Task<IEnumerable<HealthDataResultModel>> GetHealthDataNotification(CancellationToken cancellation)
            {
                return Task.FromResult<IEnumerable<HealthDataResultModel>>(new[] { new HealthDataResultModel { Identifier = "memory", Provider = "Agent" } });
            }
        }

        [Fact]
        public async Task AgentMessagingClient_RegistersAnswersWatchDogCallbacksAndDeregisters()
        {
            var service = new WatchDogMessaging();
            // The host is given this one instance, so every message WCF receives lands in its
            // queue.
            var host = TestEnvironment.Host<IMessaging>(service, "net.pipe://localhost/AgentWatchDog/Messaging");
            try
            {
                var client = new AgentMessagingClient("AgentX", new HealthNotifier(), CancellationToken.None);
                await client.Connect();

                // The first message after Connect must be the registration, and it carries the
                // name passed to the client's constructor.
                var (registration, callback) = service.Next();
                Assert.Equal(AgentMessageType.Registration.ToString(), registration.Type);
                Assert.Equal("AgentX", JsonConvert.DeserializeObject<RegistrationMessage>(registration.Payload).ServiceName);

                // The watchdog asks the plug-in through the callback channel of its session.
                var ping = await callback.SendMessageCallBack(new AgentMessage { Type = "Ping" });
                Assert.True(JsonConvert.DeserializeObject<PingMessage>(ping.Payload).Ping);

                // The reply should combine the client's service name with the single result from
                // HealthNotifier.
                var health = await callback.SendMessageCallBack(new AgentMessage { Type = AgentMessageType.HealthData.ToString() });
                Assert.Equal("HealthData", health.Type);
                var results = JsonConvert.DeserializeObject<HealthDataResultMessage>(health.Payload);
                Assert.Equal("AgentX", results.ServiceName);
                Assert.Equal("memory", results.Results.Single().Identifier);

                // A type the plug-in does not know gets no reply rather than a fault.
                Assert.Null(await callback.SendMessageCallBack(new AgentMessage { Type = "RebootMachine" }));

                // Disposing the client sends the deregistration, and Next waits up to ten seconds
                // for it.
                client.Dispose();
                var (deregistration, _) = service.Next();
                Assert.Equal(AgentMessageType.Deregistration.ToString(), deregistration.Type);
                Assert.Equal("AgentX", JsonConvert.DeserializeObject<DeregistrationMessage>(deregistration.Payload).ServiceName);
            }
            finally
            {
                // Closing in finally frees the pipe address even when an assertion fails.
                host.Close();
            }
        }
    }
}

/*
 * Starts the message broker through BrokerEnvironment with a provider on its pipe, sends requests
 * in through a portal connection, and checks the replies. It also checks counters in the
 * process-wide MessageBrokerMetricStore, which is why most tests reset it first. Further tests
 * have the broker answer a watchdog pipe server's broadcasts and refuse a second provider for a
 * topic that already has one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Xunit;
using SignalBusMessage = Obrotro.CloudServices.SignalBus.Client.Message;
using Message = Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages.Message;

namespace MessageBroker.Tests
{
    /// <summary>The broker started as in the console, between a provider on its pipe and the SignalBus stand-in.</summary>
    public class BrokerTests
    {
        /// <summary>
        /// Replies with the request's headers and "pong:" put in front of the payload, so "ping"
        /// comes back as "pong:ping".
        /// </summary>
        private static readonly Func<ReceivedMessageParameters, Task<SignalBusMessage>> Echo =
            p => Task.FromResult(new SignalBusMessage(p.Request.Headers, Encoding.UTF8.GetBytes("pong:" + Encoding.UTF8.GetString(p.Request.Payload))));

        /// <summary>
        /// The portal's handler takes the first message delivered to it and returns null, so it
        /// sends no reply of its own. RunContinuationsAsynchronously keeps the awaiting code from
        /// running inline on the handler's thread, and the portal is disposed when the method
        /// returns.
        /// </summary>
        private static async Task<SignalBusMessage> RequestAsync(BrokerEnvironment broker, string topic, IDictionary<string, string> headers = null)
        {
            var replies = new TaskCompletionSource<SignalBusMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var portal = await broker.ConnectPortalAsync(p =>
            {
                // TrySetResult so that any later delivery does not throw.
                replies.TrySetResult(p.Request);
                return Task.FromResult<SignalBusMessage>(null);
            });
            await portal.SendAsync(new ProtocolMessage
            {
                TransactionId = Guid.NewGuid().ToString(),
                MessageId = Guid.NewGuid().ToString(),
                Namespace = topic,
                Headers = headers ?? new Dictionary<string, string>(),
                Payload = Encoding.UTF8.GetBytes("ping"),
            });
            // Throws a timeout if no reply arrives within TestEnvironment.WaitTime.
            return await replies.Task.WaitAsync(TestEnvironment.WaitTime);
        }

        [Fact]
        public async Task CloudRequestIsRelayedToTheProviderAndItsReplyBackAndCounted()
        {
            // The store is a shared singleton, so it is reset to make the counts of 1 below belong
            // to this test.
            MessageBrokerMetricStore.Instance.Reset();
            await using var broker = await BrokerEnvironment.StartAsync();
            using var provider = await broker.ConnectProviderAsync("sales", Echo);

            var reply = await RequestAsync(broker, "sales");

            Assert.Equal("pong:ping", Encoding.UTF8.GetString(reply.Payload));
            // The response counter can change after the reply has reached the portal, so it is
            // polled; the request and registration counters are read directly.
            await TestEnvironment.WaitUntil(() => MessageBrokerMetricStore.Instance.GetMetricValue(MessageBrokerMetricNames.CountForwardedNonStreamingResponses) == 1);
            Assert.Equal(1, MessageBrokerMetricStore.Instance.GetMetricValue(MessageBrokerMetricNames.CountAgentRegistrations));
            Assert.Equal(1, MessageBrokerMetricStore.Instance.GetMetricValue(MessageBrokerMetricNames.CountForwardedNonStreamingRequests));
        }

        [Fact]
        public async Task StreamedTopicLosesOnlyItsStreamPrefix()
        {
            MessageBrokerMetricStore.Instance.Reset();
            await using var broker = await BrokerEnvironment.StartAsync();
            // The leading letters are ones of "stream:", which stripping characters instead of the prefix would eat.
            using var provider = await broker.ConnectProviderAsync("acme-webrelay-agent", Echo);

            // The X-CC-Stream header "1:eos" makes this a streaming request, and it is counted as
            // one.
            var reply = await RequestAsync(broker, "acme-webrelay-agent", new Dictionary<string, string> { ["X-CC-Stream"] = "1:eos" });

            Assert.Equal("pong:ping", Encoding.UTF8.GetString(reply.Payload));
            Assert.Equal(1, MessageBrokerMetricStore.Instance.GetMetricValue(MessageBrokerMetricNames.CountForwardedStreamingRequests));
        }

        [Fact]
        public async Task WatchdogRequestsAreAnsweredByTheHealthDataService()
        {
            using var watchdog = new NamedPipeServer("AgentWatchDog", Array.Empty<IMessageHandler>());
            await watchdog.StartAsync(CancellationToken.None);
            await using var broker = await BrokerEnvironment.StartAsync();
            using var provider = await broker.ConnectProviderAsync("sales", Echo);
            // One request goes through first, so the health sample below reads 1.
            await RequestAsync(broker, "sales");
            await TestEnvironment.WaitUntil(() => broker.Log.Contains("Started named pipe client to server: AgentWatchDog"));

            // Broadcasts to every connected client and expects exactly one reply, the broker's.
            async Task<Message> Ask(MessageType type) =>
                (await watchdog.BroadcastMessageAsync(new Message { MessageId = Guid.NewGuid().ToString(), MessageType = type })).Single();

            Assert.Equal(MessageType.Ping, (await Ask(MessageType.Ping)).MessageType);
            Assert.Equal(MessageType.StopMaintenance, (await Ask(MessageType.StopMaintenance)).MessageType);
            var connectivity = (await Ask(MessageType.ConnectivityCheck)).ConnectivityCheckResults.Results.Single();
            Assert.True(connectivity.IsSuccess);
            // The connectivity check reports the broker's own SignalBus address as its target.
            Assert.Equal(broker.SignalBusAddress, connectivity.Target);
            var health = (await Ask(MessageType.HealthData)).HealthDataResults.Results.Single();
            Assert.Equal("Message broker message count", health.Identifier);
            Assert.Equal(1, health.SampledAverageData.Value);
        }

        [Fact]
        public async Task SecondProviderForATopicIsRefusedAndTheFirstKeepsIt()
        {
            MessageBrokerMetricStore.Instance.Reset();
            await using var broker = await BrokerEnvironment.StartAsync();
            using var first = await broker.ConnectProviderAsync("sales", Echo);
            var secondCalled = false;
            // Registers "Sales" while the first provider holds "sales"; the refusal counter
            // reaching 1 shows that the case difference does not make it a new topic.
            using var second = new SignalBusConnection(new ConnectionParameters(new Uri("pipe://localhost"), null, "Sales", TimeSpan.Zero), p =>
            {
                secondCalled = true;
                return Echo(p);
            }, new PipeTransportFactory());
            // The refused provider keeps asking until it gives up.
            using var giveUp = new CancellationTokenSource();
            // Not awaited here: the open keeps retrying until giveUp is cancelled at the end.
            var opening = second.OpenAsync(giveUp.Token);
            await TestEnvironment.WaitUntil(() => MessageBrokerMetricStore.Instance.GetMetricValue(MessageBrokerMetricNames.ErrorClientConnectionAlreadyExists) == 1);

            // The request still reaches the first provider, and secondCalled stays false.
            var reply = await RequestAsync(broker, "sales");

            Assert.Equal("pong:ping", Encoding.UTF8.GetString(reply.Payload));
            Assert.False(secondCalled);
            giveUp.Cancel();
            // After cancellation the pending open ends with OperationCanceledException or a
            // subclass of it.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => opening);
        }
    }
}

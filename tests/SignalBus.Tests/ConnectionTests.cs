using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Xunit;
using static SignalBus.Tests.TestSupport;

namespace SignalBus.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Handler for connections whose incoming messages the test ignores: it answers every
        /// request with a null Message.
        /// </summary>
        private static readonly Func<ReceivedMessageParameters, Task<Message>> NoReply = _ => Task.FromResult<Message>(null);

        [Fact]
        public async Task MessageSentOnOneConnectionArrivesOnAnother()
        {
            await using var standIn = await StartAnonymousStandIn();
            var uri = SocketUri(standIn);
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline
            // inside the connection's receive callback when TrySetResult is called.
            var received = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler records the first request it receives and returns null, so this side
            // sends nothing back.
            using var receiver = new SignalBusConnection(Parameters(uri, "orders"), p =>
            {
                received.TrySetResult(p.Request);
                return Task.FromResult<Message>(null);
            });
            using var sender = new SignalBusConnection(Parameters(uri, "shop"), NoReply);
            await receiver.OpenAsync(CancellationToken.None);
            await sender.OpenAsync(CancellationToken.None);
            // The test polls the relay until "orders" has exactly one connection, so the receiver
            // is registered before the message addressed to it is sent.
            await WaitUntil(() => standIn.Relay.CountConnections("orders") == 1);

            await sender.SendAsync(new ProtocolMessage
            {
                TransactionId = "tx-1",
                MessageId = "m-1",
                Namespace = "orders",
                Headers = new Dictionary<string, string> { ["kind"] = "order" },
                Payload = Encoding.UTF8.GetBytes("one order")
            });

            // WaitAsync bounds the wait, so a message that never arrives fails the test with a
            // timeout.
            var message = await received.Task.WaitAsync(WaitTime);
            Assert.Equal("one order", Encoding.UTF8.GetString(message.Payload));
            Assert.Equal("order", message.Headers["kind"]);
            Assert.Equal("m-1", message.MessageId);
            // The ProtocolMessage above sets no SenderId, so the non-empty value was filled in on
            // the way to the receiver.
            Assert.False(string.IsNullOrEmpty(message.SenderId));
        }

        [Fact]
        public async Task RequestIsAnsweredWithTheReceiversReply()
        {
            await using var standIn = await StartAnonymousStandIn();
            var uri = SocketUri(standIn);
            var replies = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The service replies "pong:" plus the request text. For the payload "ping" it returns
            // "pong:ping" as a Message built from the payload alone.
            using var service = new SignalBusConnection(Parameters(uri, "watchdog/edge1"), p =>
                Task.FromResult(new Message(Encoding.UTF8.GetBytes("pong:" + Encoding.UTF8.GetString(p.Request.Payload)))));
            // The reply reaches the client through its own receive handler, which records it and
            // returns null.
            using var client = new SignalBusConnection(Parameters(uri, "portal"), p =>
            {
                replies.TrySetResult(p.Request);
                return Task.FromResult<Message>(null);
            });
            await service.OpenAsync(CancellationToken.None);
            await client.OpenAsync(CancellationToken.None);
            await WaitUntil(() => standIn.Relay.CountConnections("watchdog/edge1") == 1);

            await client.SendAsync(new ProtocolMessage { TransactionId = "tx-2", MessageId = "m-2", Namespace = "watchdog/edge1", Payload = Encoding.UTF8.GetBytes("ping") });

            var reply = await replies.Task.WaitAsync(WaitTime);
            Assert.Equal("pong:ping", Encoding.UTF8.GetString(reply.Payload));
            // The service's Message had only a payload, so the matching MessageId and
            // TransactionId show that the reply is tied to the request it answers.
            Assert.Equal("m-2", reply.MessageId);
            Assert.Equal("tx-2", reply.TransactionId);
        }

        [Fact]
        public async Task TransportReconnectsWhenTheSocketIsDropped()
        {
            await using var standIn = await StartAnonymousStandIn();
            var uri = SocketUri(standIn);
            var received = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            var reconnected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var receiver = new SignalBusConnection(Parameters(uri, "orders"), p =>
            {
                received.TrySetResult(p.Request);
                return Task.FromResult<Message>(null);
            });
            // Reconnecting is raised for more than one status, and only Completed resolves the
            // wait.
            receiver.Reconnecting += (_, args) =>
            {
                if (args.Status == ReconnectEventArgs.ReconnectStatus.Completed)
                {
                    reconnected.TrySetResult(true);
                }
            };
            using var sender = new SignalBusConnection(Parameters(uri, "shop"), NoReply);
            await receiver.OpenAsync(CancellationToken.None);
            await sender.OpenAsync(CancellationToken.None);
            await WaitUntil(() => standIn.Relay.CountConnections("orders") == 1);

            // A non-graceful drop cuts the receiver's socket without a close handshake.
            await standIn.Relay.DropAsync("orders", graceful: false);

            await reconnected.Task.WaitAsync(WaitTime);
            // The Completed event alone is not enough to send on: the test also waits until the
            // relay counts the new connection under "orders" again.
            await WaitUntil(() => standIn.Relay.CountConnections("orders") == 1);
            await sender.SendAsync(new ProtocolMessage { TransactionId = "tx-3", MessageId = "m-3", Namespace = "orders", Payload = Encoding.UTF8.GetBytes("after drop") });
            var message = await received.Task.WaitAsync(WaitTime);
            Assert.Equal("after drop", Encoding.UTF8.GetString(message.Payload));
        }
    }
}

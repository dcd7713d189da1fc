using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Galnozo;
using Obrotro.CloudServices.SignalBus.Galnozo.Auth;
using Obrotro.Stubs.SignalBus;
using Xunit;
using static SignalBus.Tests.TestSupport;

namespace SignalBus.Tests
{
    public class KernelTests
    {
        /// <summary>
        /// Answers every request with the payload "pong", whatever the request holds.
        /// </summary>
        private static readonly Func<ReceivedMessageParameters, Task<Message>> Pong =
            p => Task.FromResult(new Message(Encoding.UTF8.GetBytes("pong")));

        [Fact]
        public async Task KernelStartsWithCwsSignedRequestsAndServesItsNamespace()
        {
            using var rsa = RSA.Create(2048);
            // ToXmlString(true) includes the private parameters and ToXmlString(false) only the
            // public ones. Both XML strings are UTF-8 encoded and then Base64 encoded.
            var privateKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(true)));
            var publicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(false)));
            await using var standIn = await SignalBusStandIn.StartAsync(new Dictionary<string, string> { ["ServiceKeys:watchdog"] = publicKey });
            // The signing parameters name "watchdog" and "edge1", matching the namespace
            // "watchdog/edge1" the kernel serves. The private key is handed over through a
            // delegate.
            var credentials = new CwsAuthCredentials("customer1", new CwsSigningKeyParameters("watchdog", "edge1", () => privateKey));
            var authentication = new CwsAuthentication(credentials);

            using var kernel = new SignalBusHostKernel(
                new ConnectionAddressProvider(standIn.BaseAddress, credentials),
                new[] { "watchdog/edge1" },
                authentication,
                new DelegatingConnectionFactory(p => new SignalBusConnection(p, Pong)),
                () => false,
                TimeSpan.FromMinutes(1));
            // IsConnected is checked right after StartAsync returns, so the test expects the
            // connection to be up when start completes.
            await kernel.StartAsync(CancellationToken.None);

            Assert.True(kernel.IsConnected);
            var replies = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The portal signs its connection with the same authentication object as the kernel,
            // and sends to the kernel's namespace.
            using var portal = new SignalBusConnection(new ConnectionParameters(SocketUri(standIn), authentication, "portal", TimeSpan.Zero), p =>
            {
                replies.TrySetResult(p.Request);
                return Task.FromResult<Message>(null);
            });
            await portal.OpenAsync(CancellationToken.None);
            await portal.SendAsync(new ProtocolMessage { TransactionId = "tx-k", MessageId = "m-k", Namespace = "watchdog/edge1", Payload = Encoding.UTF8.GetBytes("ping") });
            Assert.Equal("pong", Encoding.UTF8.GetString((await replies.Task.WaitAsync(WaitTime)).Payload));

            // Stop is given ten seconds, and IsStarted must be false once it returns.
            kernel.Stop(TimeSpan.FromSeconds(10));
            Assert.False(kernel.IsStarted);
        }

        [Fact]
        public async Task CwsSignedConnectionOfAServiceWhoseKeyIsNotHeldIsRefused()
        {
            using var held = RSA.Create(2048);
            using var other = RSA.Create(2048);
            var otherPrivateKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(other.ToXmlString(true)));
            // Only the public key of "held" is registered, under "watchdog". The connection below
            // signs as service "intruder" with a different private key.
            await using var standIn = await SignalBusStandIn.StartAsync(new Dictionary<string, string> { ["ServiceKeys:watchdog"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(held.ToXmlString(false))) });
            var authentication = new CwsAuthentication(new CwsAuthCredentials("customer1", new CwsSigningKeyParameters("intruder", "edge1", () => otherPrivateKey)));

            using var connection = new SignalBusConnection(new ConnectionParameters(SocketUri(standIn), authentication, "intruder/edge1", TimeSpan.Zero), Pong);

            // Any exception type counts as the refusal.
            await Assert.ThrowsAnyAsync<Exception>(() => connection.OpenAsync(CancellationToken.None).WaitAsync(WaitTime));
            // The refused connection must leave no connection registered under its namespace.
            Assert.Equal(0, standIn.Relay.CountConnections("intruder/edge1"));
        }

        [Fact]
        public async Task KernelConnectsOnceTheAddressIsKnownAndReopensAConnectionTheServerClosed()
        {
            await using var standIn = await StartAnonymousStandIn();
            // The address delegate returns null until the test sets it, so the kernel starts with
            // nowhere to connect.
            string address = null;
            var created = 0;
            using var kernel = new SignalBusHostKernel(
                () => address,
                new[] { "watchdog/edge2" },
                new NoAuthentication("customer1"),
                p =>
                {
                    // Interlocked keeps the count correct when the factory is called from a thread
                    // other than the test's.
                    Interlocked.Increment(ref created);
                    return new SignalBusConnection(p, Pong);
                },
                TimeSpan.FromMilliseconds(100),
                TimeSpan.Zero);

            await kernel.StartAsync(CancellationToken.None);
            // With no address yet, StartAsync still completes but leaves the kernel unconnected.
            Assert.False(kernel.IsConnected);

            // Unlike the signed test, this address already ends in "/signalbus". The kernel reads
            // it through the delegate on a later attempt.
            address = standIn.BaseAddress + "/signalbus";
            await WaitUntil(() => kernel.IsConnected && standIn.Relay.CountConnections("watchdog/edge2") == 1);

            // Exactly one connection has been created while the address was unknown and then
            // became known.
            Assert.Equal(1, created);

            await standIn.Relay.DropAsync("watchdog/edge2", graceful: true);
            // After the graceful close, the kernel builds a new connection through the factory
            // (created becomes 2) and the relay counts one connection again.
            await WaitUntil(() => created == 2 && kernel.IsConnected && standIn.Relay.CountConnections("watchdog/edge2") == 1);
        }
    }
}

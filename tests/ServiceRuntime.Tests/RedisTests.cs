/*
 * Exercises the Redis client built by RedisClientFactory against a live server, covering cache
 * round trips, a separate session database, ETag-checked writes, ordered and unordered
 * publish/subscribe, and connection-failure events. Each test makes its own client and a key or
 * channel name from NewKey, so tests on the same server do not read each other's entries. The last
 * test puts a TCP relay of its own between the client and the server. Closing the relay's sockets
 * then breaks only the connection shared by that test's two managers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Redis;
using Xunit;

namespace ServiceRuntime.Tests
{
    /// <summary>
    /// Against the redis-server that start-redis.sh starts on 127.0.0.1 (TLS, password); the client reads the endpoint,
    /// password and databases from the service configuration.
    /// </summary>
    public class RedisTests
    {
        /// <summary>
        /// A small payload that the tests store and publish. Its two properties are what they
        /// compare after a round trip.
        /// </summary>
        public class Session
        {
            public string User { get; set; }

            public int Visits { get; set; }
        }

        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so every call gives a distinct
        /// key under the "tests:" prefix. Leftovers from earlier runs or other tests cannot match
        /// it.
        /// </summary>
        private static string NewKey(string name) => "tests:" + name + ":" + Guid.NewGuid().ToString("N");

        [Fact]
        public async Task A_cached_value_can_be_read_back_and_removed()
        {
            var client = RedisClientFactory.Create();
            var key = NewKey("cache");

            // The one-minute expiry lets the server drop the key on its own if an assertion below
            // fails before the delete.
            await client.SetAsync(key, new Session { User = "ann", Visits = 3 }, TimeSpan.FromMinutes(1), null);
            var cached = await client.GetAsync<Session>(key, null);
            // DeleteAsync reports true here because the key was written just above.
            var removed = await client.DeleteAsync(key, null);

            Assert.Equal("ann", cached.User);
            Assert.Equal(3, cached.Visits);
            Assert.True(removed);
            // After the delete, a read of the missing key yields null rather than throwing.
            Assert.Null(await client.GetAsync<Session>(key, null));
        }

        [Fact]
        public async Task The_session_store_keeps_its_values_in_its_own_database()
        {
            // forSessionOnly gives a client for the session database, while the default client
            // uses the cache database.
            var sessions = RedisClientFactory.Create(forSessionOnly: true);
            var cache = RedisClientFactory.Create();
            var key = NewKey("session");

            // A null expiry is passed here, unlike the one-minute expiry in the cache test.
            await sessions.SetAsync(key, new Session { User = "ann", Visits = 1 }, null, null);

            Assert.Equal("ann", (await sessions.GetAsync<Session>(key, null)).User);
            // The same key read through the cache client finds nothing, which shows the two
            // clients write to different databases.
            Assert.Null(await cache.GetAsync<Session>(key, null));
        }

        [Fact]
        public async Task A_checked_write_with_a_stale_etag_is_refused()
        {
            var client = RedisClientFactory.Create();
            var key = NewKey("etag");

            // "*" as the expected ETag lets the first write succeed on a key that does not exist
            // yet. The returned ETag names the stored version.
            var first = await client.SetCheckedAsync(key, new Session { User = "ann", Visits = 1 }, "*", null, null);
            // The current ETag is supplied, so this write is accepted and returns a new ETag.
            var second = await client.SetCheckedAsync(key, new Session { User = "ann", Visits = 2 }, first.ETag, null, null);

            // first.ETag no longer matches the stored version after the second write, so this
            // write must throw.
            await Assert.ThrowsAsync<InvalidOperationException>(() => client.SetCheckedAsync(key, new Session { User = "bob", Visits = 9 }, first.ETag, null, null));
            var stored = await client.GetCheckedAsync<Session>(key, null);
            // The refused write left the second value and its ETag in place.
            Assert.Equal(2, stored.Result.Visits);
            Assert.Equal(second.ETag, stored.ETag);
        }

        [Fact]
        public async Task A_published_message_reaches_an_ordered_subscriber()
        {
            var client = RedisClientFactory.Create();
            var channel = NewKey("channel");
            // The subscription is made before publishing because Redis pub/sub does not keep
            // messages for subscribers that join later.
            var queue = await client.SubscribeOrderedAsync(channel, null);

            // PublishAsync returns how many subscribers received the message. Since the channel
            // name is unique, it is 1 only if the queue above got it.
            var receivers = await client.PublishAsync(channel, new Session { User = "ann", Visits = 5 }, null);
            // A ten-second limit turns a lost message into a failed test instead of a hang.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var message = await queue.ReadAsync(timeout.Token);
            await queue.UnsubscribeAsync();

            Assert.Equal(1, receivers);
            // The payload arrives serialized as JSON, so the test looks for the property text
            // instead of a deserialized Session.
            Assert.Contains("\"Visits\":5", message.Message.ToString());
        }

        [Fact]
        public async Task A_cached_string_is_read_back_as_it_was_stored()
        {
            var client = RedisClientFactory.Create();
            var key = NewKey("text");

            await client.SetAsync(key, "abc", TimeSpan.FromMinutes(1), null);

            // The string must come back equal to what was stored, with nothing added or lost by
            // serialization.
            Assert.Equal("abc", await client.GetAsync<string>(key, null));
        }

        [Fact]
        public async Task A_published_string_reaches_an_unordered_string_subscriber_as_it_was_sent()
        {
            var client = RedisClientFactory.Create();
            var channel = NewKey("text-channel");
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // the subscriber's callback.
            var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult keeps only the first message; any later one is ignored instead of
            // throwing.
            await client.SubscribeUnorderedAsync<string>(channel, (chann, text) => { received.TrySetResult(text); return Task.CompletedTask; }, null);

            await client.PublishAsync(channel, "abc", null);
            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // Unsubscribing after the wait releases the channel's handler.
            await client.UnsubscribeAsync(channel, null);

            Assert.Equal("abc", message);
        }

        [Fact]
        public async Task A_second_manager_sharing_a_connection_gets_its_failure_events()
        {
            // A relay of its own in front of the server gives the two managers a connection no other test shares, and
            // closing the relayed sockets breaks that connection as a lost network would.
            var relayed = new List<TcpClient>();
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The accept loop runs for the rest of the process. Each accepted client gets its own
            // outbound socket to the real Redis port, taken from the "host:port" endpoint.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var inbound = await listener.AcceptTcpClientAsync();
                    var outbound = new TcpClient();
                    await outbound.ConnectAsync(IPAddress.Loopback, int.Parse(TestEnvironment.RedisEndpoint.Split(':')[1]));
                    // The lock is needed because this loop and the test thread both use the list.
                    lock (relayed) { relayed.Add(inbound); relayed.Add(outbound); }
                    // Two copies pipe raw bytes in each direction, so TLS and authentication pass
                    // through the relay unchanged.
                    _ = inbound.GetStream().CopyToAsync(outbound.GetStream());
                    _ = outbound.GetStream().CopyToAsync(inbound.GetStream());
                }
            });
            // The configuration points at the relay's port, not at the server.
            var configuration = new RedisConfiguration("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, TestEnvironment.RedisPassword);
            var first = RedisConnectionManager.Create(configuration);
            var second = RedisConnectionManager.Create(configuration);
            var failed = new TaskCompletionSource<ConnectionEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            second.ConnectionFailed += (sender, e) => failed.TrySetResult(e);
            // The connection is opened before the sockets are closed, so there is a live
            // connection to lose.
            await second.GetConnectionAsync(CancellationToken.None);

            // Closing both ends of every relayed pair breaks the connection as a lost network
            // would.
            lock (relayed) { relayed.ForEach(client => client.Close()); }

            Assert.NotNull(await failed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            // Keeps first reachable until here, so it is not collected while the shared connection
            // fails.
            GC.KeepAlive(first);
        }
    }
}

/*
 * Tests message broker rules through small doubles and the broker's shared singletons. The rules
 * covered are topic keys that ignore case, metric logging and reset, mean statistics,
 * configuration reloads and registry overrides, topic-lock release on cancellation, and message
 * framing over a named pipe. The metric and statistic stores are process-wide, so each test resets
 * them before use.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.CloudServices.Agent;
using Obrotro.CloudServices.CustomMetrics;
using Obrotro.CloudServices.CustomMetrics.MessageBroker;
using Obrotro.CloudServices.CustomMetrics.WebRelayAgent;
using Obrotro.CloudServices.MessageBroker.Configuration;
using Obrotro.CloudServices.MessageBroker.Interfaces;
using Obrotro.CloudServices.MessageBroker.NamedPipe;
using Obrotro.CloudServices.MessageBroker.Services;
using Obrotro.CloudServices.MessageBroker.SignalBus;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Pipe;
using Xunit;

namespace MessageBroker.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Connection double that always reports itself connected on topic "sales"; its start, send
        /// and stop do nothing, so the cache can hold it without any transport.
        /// </summary>
        private sealed class LiveConnection : IClientConnection
        {
            public string Topic => "sales";
            public int ConnectionId => 1;
            public bool IsConnected => true;
            public Task<bool> StartAsync(CancellationToken cancellationToken) => Task.FromResult(true);
            public Task SendAsync(ProtocolMessage message, CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Configuration source that leaves the configuration untouched on its first call and fills
        /// it on its second, so a loader requiring "customer" has to call it twice.
        /// </summary>
        private sealed class SecondPassSource : IConfigurationSource
        {
            public int Calls { get; private set; }

            public Task Configure(AgentConfiguration configuration, CancellationToken cancel)
            {
                // Pre-increment: the first call makes Calls 1 and skips the block, and the second
                // makes it 2 and sets both values. A third or later call sets nothing.
                if (++Calls == 2)
                {
                    configuration.Set("customer", "customer1");
                    configuration.Set("messageBroker.websockettimeoutseconds", "25");
                }

                return Task.CompletedTask;
            }
        }

        [Fact]
        public void TopicsSpelledInAnotherCaseShareOneConnectionAndOneLock()
        {
            var cache = new ClientConnectionCache();
            using var locks = new TopicLocks();

            // The first add under "Sales" succeeds. The lookup with "SALES" and the refused add
            // with "sales" then show that the cache key ignores case.
            Assert.True(cache.TryAddOrUpdate("Sales", new LiveConnection()));

            Assert.True(cache.TryGet("SALES", out _));
            Assert.False(cache.TryAddOrUpdate("sales", new LiveConnection()));
            // Same rather than Equal: both spellings must get the one semaphore, so that the two
            // spellings cannot each hold a lock for one topic at once.
            Assert.Same(locks.GetTopicSemaphore("Sales"), locks.GetTopicSemaphore("sales"));
        }

        [Fact]
        public async Task MetricsAreLoggedAsOneLineOnlyWhenCountedAndThenReset()
        {
            // A process-wide instance, so it is reset first to drop counts left by other tests.
            var store = MessageBrokerMetricStore.Instance;
            store.Reset();
            var log = new TestLogContext();
            var sender = new CustomMetricSender(TimeSpan.FromMilliseconds(20), log.Log, store);
            using var cts = new CancellationTokenSource();
            var running = sender.Start(cts.Token);
            // 200 ms is about ten 20 ms send intervals with nothing counted, during which no TFR
            // entry may be logged.
            await Task.Delay(200);
            Assert.False(log.Contains("\"TFR\""));

            // 2 non-streaming plus 1 streaming forwarded requests give TFR 3, and the same line is
            // expected to show CICM 3.
            store.IncrementMetric(MessageBrokerMetricNames.CountForwardedNonStreamingRequests, 2);
            store.IncrementMetric(MessageBrokerMetricNames.CountForwardedStreamingRequests);
            await TestEnvironment.WaitUntil(() => log.Contains("\"TFR\":3"));

            Assert.True(log.Contains("\"CICM\":3"));
            Assert.Throws<MetricStoreException>(() => store.IncrementMetric(MessageBrokerMetricNames.TotalErrors));
            cts.Cancel();
            await running;
            // After cancellation the sender's task has completed, and the counts it logged are no
            // longer in the store.
            Assert.True(store.IsEmpty());
        }

        [Fact]
        public void StatisticsAddedTwiceInOneIntervalLogTheirMeanNotASumOfAverages()
        {
            var store = WebRelayAgentMetricStore.Instance;
            store.Reset();
            // The statistics are a singleton as well, so samples from other tests would otherwise
            // enter the mean.
            MessageStatistics.Instance.Reset();

            MessageStatistics.Instance.SampleStreamingResponseDurationMs(10);
            store.Add(MessageStatistics.Instance);
            MessageStatistics.Instance.SampleStreamingResponseDurationMs(20);
            store.Add(MessageStatistics.Instance);

            // The samples 10 and 20 ms, added in two passes, must log their mean (10 + 20) / 2 =
            // 15, not a sum of the averages of each pass.
            Assert.Contains("\"ASRD\":15", store.ToLogLine());
            // Reset again so the shared statistics leave no samples for later tests.
            MessageStatistics.Instance.Reset();
        }

        [Fact]
        public async Task ConfigurationIsLoadedAgainUntilEveryRequiredSettingIsThere()
        {
            var source = new SecondPassSource();
            // The loader requires "customer" and waits 10 ms between passes; the source sets
            // "customer" only on its second call.
            var loader = new ConfigurationLoader(new IConfigurationSource[] { source }, new[] { "customer" }, TimeSpan.FromMilliseconds(10));
            var manager = new ConfigurationManager();

            await manager.RefreshConfigurationAsync(CancellationToken.None, new TestLogContext(), loader);

            // Two calls: the first pass left "customer" missing, so the loader ran the source
            // again.
            Assert.Equal(2, source.Calls);
            Assert.Equal("customer1", manager.CustomerId);
            // 25 comes from the "messageBroker.websockettimeoutseconds" value the source set, and
            // the polling interval of 5 from no setting the source made.
            Assert.Equal(25, manager.ClientMessageTimeoutSeconds);
            Assert.Equal(5, manager.ConnectUrlPollingIntervalMinutes);
        }

        [Fact]
        public async Task RegistryValuesOverrideDefaultsOnlyWhenTheyHaveTheRightType()
        {
            // Writes under HKLM, so the test needs the rights to create this key.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\CloudServices\MessageBroker"))
            {
                key.SetValue("PollingIntervalInMinutes", 2, RegistryValueKind.DWord);
                // Stored as a string, so it is not taken as an int setting, and the jitter reads
                // 60 afterwards instead of 7.
                key.SetValue("ReconnectExtraJitterInSeconds", "7", RegistryValueKind.String);
            }

            var configuration = new AgentConfiguration();
            await new RegistryConfigurationSource().Configure(configuration, CancellationToken.None);

            Assert.True(configuration.TryGetSetting("PollingIntervalInMinutes", out int polling) && polling == 2);
            Assert.True(configuration.TryGetSetting("ReconnectExtraJitterInSeconds", out int jitter) && jitter == 60);
            // A setting absent from the registry still reads 8192.
            Assert.True(configuration.TryGetSetting("messageBroker.receivebuffersizebytes", out int buffer) && buffer == 8192);
        }

        [Fact]
        public async Task CancelledCloudRemovalFreesNoLockItDidNotTake()
        {
            var log = new TestLogContext();
            var configuration = new ConfigurationManager();
            var cache = new ClientConnectionCache();
            using var locks = new TopicLocks();
            using var manager = new ConnectionManager(new SignalBusHostKernelFactory(configuration, cache, log), new NamedPipeConnectionFactory(log), cache, configuration, log, new NamedPipeFactory(), locks);
            var held = locks.GetTopicSemaphore("sales");
            // The test takes the "sales" lock itself, leaving its CurrentCount at 0, before the
            // manager is called.
            await held.WaitAsync();

            // The token is already cancelled, so the removal gives up without taking the lock.
            await manager.RemoveCloudConnection("sales", new CancellationToken(true));

            // The count is still 0: a release by the manager of the lock it never took would have
            // raised the count to 1.
            Assert.Equal(0, held.CurrentCount);
        }

        [Fact]
        public async Task CancelledProviderStartFreesNoTopicLockItDidNotTake()
        {
            var log = new TestLogContext();
            var configuration = new ConfigurationManager();
            var cache = new ClientConnectionCache();
            using var locks = new TopicLocks();
            using var manager = new ConnectionManager(new SignalBusHostKernelFactory(configuration, cache, log), new NamedPipeConnectionFactory(log), cache, configuration, log, new NamedPipeFactory(), locks);
            var held = locks.GetTopicSemaphore("sales");
            await held.WaitAsync();

            // An already-cancelled token makes EstablishConnections throw an
            // OperationCanceledException or a subtype of it.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => manager.EstablishConnections(new CancellationToken(true), "sales", "1"));

            Assert.Equal(0, held.CurrentCount);
        }

        [Fact]
        public async Task MessagesWrittenBackToBackAreReadWholeOneByOne()
        {
            // A random suffix keeps the pipe name from meeting a pipe left by another run.
            var name = "framing-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var server = new UnsecuredListenStreamFactory().Create(name);
            using var client = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
            // The server starts waiting before the client connects, so the two sides meet without
            // the test blocking.
            var accepted = server.WaitForConnectionAsync();
            await client.ConnectAsync();
            await accepted;
            // The client reads in the same transmission mode as the extensions use, so each
            // ReadMessageAsync returns one message.
            client.ReadMode = PipeStreamExtensions.TransmissionMode;

            // A 20000-byte payload is written directly before a second message; the reads must
            // split the two at the message boundary.
            await server.WriteMessageAsync(new ProtocolMessage { MessageId = "1", Payload = new byte[20000] }, CancellationToken.None);
            await server.WriteMessageAsync(new ProtocolMessage { MessageId = "2", Namespace = "sales" }, CancellationToken.None);

            var first = await client.ReadMessageAsync(CancellationToken.None);
            var second = await client.ReadMessageAsync(CancellationToken.None);
            Assert.Equal(("1", 20000), (first.MessageId, first.Payload.Length));
            Assert.Equal(("2", "sales"), (second.MessageId, second.Namespace));
        }
    }
}

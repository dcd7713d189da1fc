using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Pipe;
using Obrotro.CloudServices.SignalBus.Client.Transport;
using Message = Obrotro.CloudServices.SignalBus.Client.Message;
using Obrotro.Stubs.SignalBus;
using Xunit;

// The broker listens on fixed pipe names and counts into process-wide metric stores.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MessageBroker.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// Upper bound for every WaitUntil poll; a condition still false after 20 seconds fails the
        /// test with a TimeoutException.
        /// </summary>
        public static readonly TimeSpan WaitTime = TimeSpan.FromSeconds(20);

        /// <summary>Keeps the registry store, the WCF pipe sockets and the named pipes of this run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            // The first eight hex characters of a GUID in "N" form give each run its own folder
            // name under the system temp path.
            var root = Path.Combine(Path.GetTempPath(), "mb-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Path.Combine(root, "wcf"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(root, "windows"));
            // TMPDIR is set after root is computed, so root itself sits in the old temp folder
            // while later temp paths of this process, where the runtime reads TMPDIR, fall inside
            // root.
            Environment.SetEnvironmentVariable("TMPDIR", root);
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    // Removing the whole tree at process exit drops the registry store, sockets
                    // and pipes together; an IOException, for example from a file still held open,
                    // is ignored so exit goes on.
                    Directory.Delete(root, true);
                }
                catch (IOException)
                {
                }
            };
        }

        /// <summary>
        /// Polls every 50 ms. The condition is checked before the deadline, so a condition already
        /// true returns at once; with a 20-second WaitTime that is about 400 polls before giving
        /// up.
        /// </summary>
        public static async Task WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + WaitTime;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The condition was not met in time.");
                }

                await Task.Delay(50);
            }
        }
    }

    /// <summary>
    /// Serves as both the log context and its logger: Log returns this instance, and every level
    /// goes into one shared list without its level, so Contains matches message text only, as a
    /// substring.
    /// </summary>
    internal sealed class TestLogContext : ILogContext, ILogger
    {
        private readonly List<string> _lines = new List<string>();

        public TestLogContext()
        {
            // The transaction context is built on this same object, so anything it logs lands in
            // the same list.
            Transaction = new TransactionContext(this);
        }

        public ILogger Log => this;
        public ITransactionContext Transaction { get; }

        public bool Contains(string text)
        {
            // Add and Contains share the list under one lock because the broker logs from its own
            // threads while a test polls Contains.
            lock (_lines)
            {
                return _lines.Any(l => l.Contains(text));
            }
        }

        private void Add(string message)
        {
            lock (_lines)
            {
                _lines.Add(message);
            }
        }

        /// <summary>
        /// With no arguments the text is stored as-is, so a message such as "{x}" is never passed
        /// to string.Format, which would throw on it.
        /// </summary>
        private static string Format(string format, object[] args) => args.Length == 0 ? format : string.Format(format, args);

        public void Verbose(string format, params object[] args) => Add(Format(format, args));
        public void Verbose(string message) => Add(message);
        public void Information(string format, params object[] args) => Add(Format(format, args));
        public void Information(string message) => Add(message);
        public void Warning(string format, params object[] args) => Add(Format(format, args));
        public void Warning(string message) => Add(message);
        public void Error(string format, params object[] args) => Add(Format(format, args));
        public void Error(string message) => Add(message);
        public void Critical(string format, params object[] args) => Add(Format(format, args));
        public void Critical(string message) => Add(message);
    }

    /// <summary>The agent foundation's cloud-configuration service, as the watchdog serves it to the agents.</summary>
    internal sealed class FoundationConfiguration : ICloudConfigurationProvider
    {
        public string SignalBusAddress { get; set; }
        public string SigningKey { get; set; }

        public bool IsEnabled() => true;
        public string GetServiceAddress(string serviceName) => null;
        public string GetSigningKey() => SigningKey;
        public string GetServiceKeySigningAlgorithm() => null;
        public string GetSignedKey(string url) => null;
        public string GetServiceBusConnectionString() => null;
        public string GetSignalBusConnectionString() => SignalBusAddress;
        public bool IsMessageBrokerEnabled() => true;
        public string GetCustomerName() => "customer1";
        public string GetCustomerOrgId() => null;
        public string GetServiceProfileName() => null;
        public string GetEdgeServerId() => "edge1";
        public string GetResourceLocationId() => null;
        public string GetRegisteredServiceName() => "messagebroker";
        public string GetEdgeServerVersion() => null;
        public bool IsInMaintenance() => false;
        public string GetLogQueueConnectionString() => null;
        public string GetLogQueueName() => null;
        public int NetBiosQueryTimeout() => 0;
    }

    /// <summary>A provider's transport: 031's named-pipe transport to the broker.</summary>
    internal sealed class PipeTransportFactory : ISignalBusTransportFactory
    {
        public ISignalBusTransport Create(ConnectionParameters parameters, int connectionId, Func<ProtocolMessage, Task> onMessageReceived, Func<WebSocketMessage, Task> onReceived)
        {
            // Builds a named-pipe transport from the connection's Namespace and id with a zero
            // TimeSpan, handing it only the protocol-message callback.
            return new NamedPipeTransport(parameters.Namespace, connectionId, TimeSpan.Zero, onMessageReceived);
        }
    }

    /// <summary>
    /// The SignalBus stand-in, the foundation's configuration service pointing at it, and the broker started as Program
    /// starts it in the console.
    /// </summary>
    internal sealed class BrokerEnvironment : IAsyncDisposable
    {
        private ServiceHost _foundation;

        public SignalBusStandIn StandIn { get; private set; }
        public TestLogContext Log { get; } = new TestLogContext();
        public Obrotro.CloudServices.MessageBroker.MessageBroker Broker { get; private set; }
        public string SignalBusAddress => StandIn.BaseAddress + "/signalbus";

        public static async Task<BrokerEnvironment> StartAsync()
        {
            var environment = new BrokerEnvironment();
            using (var rsa = RSA.Create(2048))
            {
                // The broker signs its SignalBus connection as its registered service with the foundation's signing key.
                environment.StandIn = await SignalBusStandIn.StartAsync(new Dictionary<string, string> { ["AllowAnonymous"] = "true", ["ServiceKeys:messagebroker"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(false))) });
                var foundation = new FoundationConfiguration
                {
                    SignalBusAddress = environment.SignalBusAddress,
                    SigningKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(true))),
                };
                environment._foundation = new ServiceHost(foundation);
                // A ServiceHost built from an object instance only opens when the service runs in
                // InstanceContextMode.Single, so the mode is set before Open.
                environment._foundation.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
                // The configuration service is exposed over a net.pipe binding at the fixed
                // foundation address.
                environment._foundation.AddServiceEndpoint(typeof(ICloudConfigurationProvider), new NetNamedPipeBinding(), new Uri("net.pipe://localhost/Foundation/GetCloudConfiguration"));
                environment._foundation.Open();
            }

            environment.Broker = new Obrotro.CloudServices.MessageBroker.MessageBroker(environment.Log);
            environment.Broker.Start();
            // StartAsync returns only after the broker has logged that its connection manager
            // started, waiting at most WaitTime.
            await TestEnvironment.WaitUntil(() => environment.Log.Contains("[Connection manager] started"));
            return environment;
        }

        /// <summary>A provider on the broker pipe that answers every request through the callback.</summary>
        public async Task<SignalBusConnection> ConnectProviderAsync(string topic, Func<ReceivedMessageParameters, Task<Message>> onReceive)
        {
            var provider = new SignalBusConnection(new ConnectionParameters(new Uri("pipe://localhost"), null, topic, TimeSpan.Zero), onReceive, new PipeTransportFactory());
            await provider.OpenAsync(CancellationToken.None);
            // The broker logs the topic lower-cased, so a topic given as "Sales" is awaited as
            // "Topic=sales".
            await TestEnvironment.WaitUntil(() => Log.Contains($"[Cloud connection] added Topic={topic.ToLowerInvariant()}"));
            return provider;
        }

        /// <summary>A cloud-side client of the same customer on the SignalBus stand-in.</summary>
        public async Task<SignalBusConnection> ConnectPortalAsync(Func<ReceivedMessageParameters, Task<Message>> onReceive)
        {
            var uri = new Uri(SignalBusAddress.Replace("http://", "ws://"));
            var portal = new SignalBusConnection(new ConnectionParameters(uri, new NoAuthentication("customer1"), "portal", TimeSpan.Zero), onReceive);
            await portal.OpenAsync(CancellationToken.None);
            return portal;
        }

        public async ValueTask DisposeAsync()
        {
            Broker.Stop();
            Broker.Dispose();
            _foundation.Close();
            await StandIn.DisposeAsync();
        }
    }
}

/*
 * Prepares the process-wide environment that the watchdog tests run in, and brings up the local
 * services the watchdog talks to. A module initializer points the registry, pipe, Windows-state
 * and temp roots at a fresh folder before any test code runs, and deletes that folder at process
 * exit. Cloud.StartAsync starts the SignalBus host, then the REST host that is given the SignalBus
 * address. It seeds the connect URL and the edge-server record, and only then rewrites the
 * watchdog's registry settings to point at both. PrivilegedService answers the watchdog's
 * privileged calls on the fixed AgentSystem pipe and logs every call name. The "watchdog"
 * collection keeps tests that share this state from running in parallel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.Security.Cryptography;
using Obrotro.Stubs.CloudServices;
using Obrotro.Stubs.SignalBus;
using Xunit;

namespace AgentWatchDog.Tests
{
    /// <summary>
    /// Shared helpers for the watchdog tests: the isolated run folder, polling for a condition, and
    /// one-shot WCF calls over named pipes.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>
        /// Assigned once by Initialize. Because of [ModuleInitializer], that happens before any
        /// test or helper in this assembly can read it.
        /// </summary>
        public static string Root { get; private set; }

        /// <summary>Keeps the registry, the pipe sockets and the Windows state of this run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            // Appends the first 8 hex digits of a new GUID, e.g.
            // "<temp>/agentwatchdog-tests-3f2a9c1b". GetTempPath is read here, before TMPDIR is
            // redirected below, so Root itself lies in the real temp folder.
            Root = Path.Combine(Path.GetTempPath(), "agentwatchdog-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // These variables are process-wide, so every test in the run shares one registry, one
            // pipe root and one Windows-state folder beneath Root.
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Path.Combine(Root, "pipes"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(Root, "windows"));
            // The watchdog clears the files of its temp folder after an IO error; here that is a folder of this run.
            Directory.CreateDirectory(Path.Combine(Root, "tmp"));
            // The folder is created first, so it already exists once TMPDIR names it. On Unix,
            // Path.GetTempPath reads TMPDIR, so later temp paths in this process land under
            // Root/tmp.
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(Root, "tmp"));
            // Cleans up once for the whole run, not per test. Only an IOException (e.g. a file
            // still open) is swallowed, and that leaves the folder behind.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    Directory.Delete(Root, true);
                }
                catch (IOException)
                {
                }
            };
        }

        /// <summary>
        /// Checks the condition before any wait, so one that already holds returns at once.
        /// Otherwise it re-checks every 100 ms until the UTC deadline passes, then throws
        /// TimeoutException. The condition is always evaluated once more before the throw.
        /// </summary>
        public static async Task WaitUntil(Func<bool> condition, int seconds = 60)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The condition was not met in time.");
                }

                await Task.Delay(100);
            }
        }

        public static T Call<T>(string path, Func<T, object> call) where T : class
        {
            var factory = new ChannelFactory<T>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new EndpointAddress("net.pipe://localhost/" + path));
            try
            {
                var channel = factory.CreateChannel();
                call(channel);
                ((IClientChannel)channel).Close();
                return channel;
            }
            finally
            {
                factory.Close();
            }
        }
    }

    /// <summary>
    /// The cloud the watchdog talks to, on this machine: the REST stand-in (AgentHub, Trust, messaging connect-url) and
    /// the SignalBus stand-in, with the watchdog's settings in the registry stand-in pointing at them;
    /// AgentHub holds the edge server and asks the SignalBus stand-in whether it is connected.
    /// </summary>
    internal sealed class Cloud : IAsyncDisposable
    {
        /// <summary>
        /// Used both as the first segment of every REST route and as the CustomerName registry
        /// value, so the two always agree.
        /// </summary>
        public const string Customer = "acme";
        /// <summary>
        /// The id is used in three places: the RouteStore document key, that document's "id" field,
        /// and the EdgeServerId registry value.
        /// </summary>
        public const string EdgeServerId = "es-1";

        /// <summary>
        /// One client shared by all Cloud instances in the process; it is never disposed here.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly WebApplication _rest;

        /// <summary>
        /// Private: StartAsync is the only way in, because the registry and the seeded routes
        /// depend on the hosts' real addresses.
        /// </summary>
        private Cloud(WebApplication rest, SignalBusStandIn signalBus)
        {
            _rest = rest;
            SignalBus = signalBus;
            Rest = CloudServicesStandIn.BaseAddress(rest);
        }

        public Uri Rest { get; }

        public SignalBusStandIn SignalBus { get; }

        /// <summary>
        /// The default of 300000 ms (five minutes) is written as AgentHubPollingInterval. The order
        /// matters: SignalBus must be up first because its address is passed to the REST host and
        /// put into the connect URL. The registry is written last, once every address is known.
        /// </summary>
        public static async Task<Cloud> StartAsync(int pollingMilliseconds = 300000)
        {
            // The watchdog signs its SignalBus connection as its registered service, with the signing key that AgentSystem keeps.
            var keys = CryptoServiceProvider.GenerateKeyPair();
            // The public key is registered under the service name "connector", which matches
            // RegisteredServiceName below. The private half of the same pair is stored as
            // EncryptedAuthenticationPrivateKey.
            var signalBus = await SignalBusStandIn.StartAsync(new Dictionary<string, string> { ["AllowAnonymous"] = "true", ["ServiceKeys:connector"] = keys.PublicKey });
            // Port 0 lets the OS pick a free port.
            var cloud = new Cloud(CloudServicesStandIn.Start("http://127.0.0.1:0", "--AgentHub:SignalBus=" + signalBus.BaseAddress), signalBus);
            // Goes through Route, so it lands at "<Rest><Customer>/endpoints/connecturl". The body
            // points at "<SignalBus base>/signalbus".
            await cloud.PutAsync("endpoints/connecturl", "{\"MessagingConnectUrl\":\"" + cloud.SignalBus.BaseAddress + "/signalbus\"}");
            // Written straight into the REST host's RouteStore from its service container rather
            // than over HTTP.
            cloud._rest.Services.GetRequiredService<RouteStore>().Put(Customer + "/edgeservers/" + EdgeServerId, "{\"id\":\"" + EdgeServerId + "\"}");

            const string foundation = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation";
            // Passing false means no exception when the tree is missing. The whole tree is
            // removed, so settings from an earlier Cloud in the same run (including
            // AgentAdministration and AgentWatchDog) never leak into this one.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Obrotro", false);
            using (var key = Registry.LocalMachine.CreateSubKey(foundation))
            {
                key.SetValue("CustomerName", Customer);
                key.SetValue("EdgeServerId", EdgeServerId);
                key.SetValue("RegisteredServiceName", "connector");
                key.SetValue("ServiceProfileName", "connector");
                key.SetValue("ResourceLocationId", "rl-1");
                key.SetValue("ServiceAddressFormat", cloud.Rest.ToString().TrimEnd('/'));
                key.SetValue("Configured", 1, RegistryValueKind.DWord);
                key.SetValue("DownloadUrl", cloud.Route("downloads"));
                // Stored as plain text. PrivilegedService answers DataProtectorDecrypt with its
                // argument unchanged, so the key comes back exactly as written.
                key.SetValue("EncryptedAuthenticationPrivateKey", keys.PrivateKey);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration"))
            {
                key.SetValue("PluginLogFileLocation", Path.Combine(TestEnvironment.Root, "logs"));
                key.SetValue("AgentHubPollingInterval", pollingMilliseconds, RegistryValueKind.DWord);
            }

            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\CloudServices\AgentWatchDog"))
            {
                // Both values are written as DWORD zero.
                key.SetValue("WcfRetries", 0, RegistryValueKind.DWord);
                key.SetValue("WcfBaseDelaysInSecs", 0, RegistryValueKind.DWord);
            }

            return cloud;
        }

        /// <summary>A route of the customer's services, e.g. "edgeservers/es-1/machineinfo".</summary>
        public string Route(string route) => new Uri(Rest, Customer + "/" + route).ToString();

        /// <summary>
        /// EnsureSuccessStatusCode turns any non-2xx answer into an HttpRequestException, so a
        /// failed seed fails the test at once.
        /// </summary>
        public async Task PutAsync(string route, string json)
        {
            (await Http.PutAsync(Route(route), new StringContent(json, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Throws like PutAsync on a non-2xx status, and otherwise returns the response body as a
        /// string.
        /// </summary>
        public async Task<string> PostAsync(string route, string json)
        {
            var response = await Http.PostAsync(Route(route), new StringContent(json, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>The document at the route, or null.</summary>
        public async Task<string> GetAsync(string route)
        {
            var response = await Http.GetAsync(Route(route));
            // Every non-success status maps to null, so callers cannot tell a 404 from a 500.
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
        }

        /// <summary>
        /// SignalBus is disposed first, then the REST host is stopped and disposed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await SignalBus.DisposeAsync();
            await _rest.StopAsync();
            await _rest.DisposeAsync();
        }
    }

    /// <summary>
    /// Test double of the privileged AgentSystem service that the watchdog calls over net.pipe: a signing key kept in
    /// the registry as it is, nothing installing, no MSI products, no metrics; every other call is refused.
    /// </summary>
    public class PrivilegedService : DispatchProxy
    {
        /// <summary>
        /// A concurrent queue, because WCF may dispatch calls on different threads. Names are
        /// enqueued in arrival order, refused calls included.
        /// </summary>
        public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The caller owns the returned host and must close it. The pipe address is fixed, so only
        /// one host can be open at a time.
        /// </summary>
        public static (ServiceHost Host, PrivilegedService Service) Start()
        {
            // DispatchProxy.Create returns the interface type. The object is a PrivilegedService,
            // hence the cast through object at the return.
            var proxy = Create<IPrivilegedCmdProvider, PrivilegedService>();
            var host = new ServiceHost(proxy);
            // Hosting an existing instance with ServiceHost(object) requires single-instance mode;
            // without it, Open fails.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(IPrivilegedCmdProvider), new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new Uri("net.pipe://localhost/AgentSystem/PrivilegedCmd"));
            host.Open();
            return (host, (PrivilegedService)(object)proxy);
        }

        /// <summary>
        /// The name is recorded before dispatch, so even a call that ends in NotSupportedException
        /// shows up in Calls.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Enqueue(targetMethod.Name);
            switch (targetMethod.Name)
            {
                case nameof(IPrivilegedCmdProvider.DataProtectorDecrypt):
                case nameof(IPrivilegedCmdProvider.DataProtectorEncrypt):
                    // Encrypt and decrypt both return the input unchanged, so data round-trips as
                    // it is.
                    return args[0];
                case nameof(IPrivilegedCmdProvider.IsWindowsUpdateRunningOrInstallingSomething):
                    return InstallingSomethingResult.None;
                case nameof(IPrivilegedCmdProvider.IsSystemRebootRequired):
                    return false;
                case nameof(IPrivilegedCmdProvider.GetMsiProducts):
                    return new List<MsiProduct>();
                case nameof(IPrivilegedCmdProvider.GetProcessesHealthData):
                    return new HealthDataOperationResult<IList<ProcessData>> { IsSuccess = true, ResultObject = new List<ProcessData>() };
                case nameof(IPrivilegedCmdProvider.GetMetricsHealthData):
                    return new HealthDataOperationResult<IList<MetricData>> { IsSuccess = true, ResultObject = new List<MetricData>() };
                default:
                    // On the client this arrives as a fault, so any unexpected privileged call
                    // fails visibly rather than getting a default answer.
                    throw new NotSupportedException(targetMethod.Name + " is not served by the test's privileged service.");
            }
        }
    }

    /// <summary>
    /// Every test class in this collection shares the environment variables, the registry tree and
    /// the fixed AgentSystem pipe address. Disabling parallelization keeps them from overwriting
    /// each other.
    /// </summary>
    [CollectionDefinition("watchdog", DisableParallelization = true)]
    public class WatchDogCollection
    {
    }
}

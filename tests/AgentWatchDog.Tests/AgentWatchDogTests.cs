/*
 * Tests the watchdog both as a child dotnet process and in process through AgentWatchDogHost,
 * against the Cloud helper whose REST routes and SignalBus relay the watchdog talks to. The
 * console tests capture the child's standard output through StartProgram and drive it with lines
 * on standard input. The in-process tests start the host on the thread pool and wait on reports,
 * health data or log text. They then cancel, stop and await the host in a finally block. Results
 * are read back from the Cloud routes and the log folder with the Report, HealthData and Logs
 * helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentWatchDog;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Logging;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Status;
using Obrotro.CloudServices.ConnectivityCheck.Contracts;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Auth;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Xunit;
using static AgentWatchDog.Tests.TestEnvironment;
using Message = Obrotro.CloudServices.SignalBus.Client.Message;
using NamedPipeMessage = Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Messages.Message;

namespace AgentWatchDog.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests never overlap on
    /// the registry values and folders they share.
    /// </summary>
    [Collection("watchdog")]
    public class AgentWatchDogTests
    {
        /// <summary>
        /// One input line starts the program, and the test waits for the connectivity check
        /// endpoint's start message before calling it. It then exercises the WCF endpoints, the
        /// health-data client and the plugin pipe. A second line stops the program, and the
        /// captured results are asserted after exit.
        /// </summary>
        [Fact]
        public async Task ConsoleRunOpensTheEndpointsForAnotherProcessAndStopsOnEnter()
        {
            await using var cloud = await Cloud.StartAsync();
            var output = new StringBuilder();
            using var process = StartProgram("/I", output);

            process.StandardInput.WriteLine();
            await WaitUntil(() => Contains(output, "Started On Premise WCF interface AgentWatchDog/ConnectivityCheck"));

            bool pinged = false;
            string customer = null;
            List<Obrotro.CloudServices.ConnectivityCheck.Contracts.Models.ConnectivityCheckResultModel> checks = null;
            // Call comes from TestEnvironment through using static; each result is kept in a local
            // for the asserts after the process ends.
            Call<IPing>("Foundation/Ping", c => pinged = c.Ping());
            Call<ICloudConfigurationProvider>("Foundation/GetCloudConfiguration", c => customer = c.GetCustomerName());
            // .Result blocks on the provider's task inside the call.
            Call<IConnectivityCheckProvider>("AgentWatchDog/ConnectivityCheck", c => checks = c.Check(new CreateConnectivityCheckModel { CallerType = "Test" }).Result);
            using (var configuration = new CloudConfiguration())
            using (var connector = new ConnectorHealthData())
            {
                Assert.False(configuration.IsMessageBrokerEnabled());
                var health = connector.HealthData();
                Assert.False(health.HasError, health.Error);
                Assert.Equal(Cloud.EdgeServerId, health.Value.EdgeServerId);
                Assert.Contains(health.Value.ConnectivityCheckResults.Results, r => r.IsSuccess && r.TargetUri == cloud.Rest + "root/ping");
            }

            // A plugin's two-pipe client, as the MessageBroker's health-data service connects, is answered by the watchdog's pipe server.
            using (var plugin = new NamedPipeClient("AgentWatchDog", "Plugin", Array.Empty<IMessageHandler>(), null, 10))
            {
                // Bounded to 30 seconds, so a pipe that never connects fails the test instead of
                // hanging it.
                await plugin.StartAsync(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(30));
                // Asks for CustomerName only; the reply must carry the Cloud customer.
                var reply = await plugin.GetCloudConfigurationAsync(new NamedPipeMessage { MessageId = "m-1", MessageType = MessageType.GetCloudConfiguration, GetCloudConfiguration = new GetCloudConfiguration { Request = Request.CustomerName } });
                Assert.Equal(Cloud.Customer, reply.GetCloudConfiguration.CustomerName);
            }

            // The second input line stops the program; exit code 0 is expected within 60 seconds.
            process.StandardInput.WriteLine();
            Assert.True(process.WaitForExit(60000));
            Assert.Equal(0, process.ExitCode);
            Assert.True(pinged);
            Assert.Equal(Cloud.Customer, customer);
            // The service checks go to the AgentHub stand-in's ping; the ones it answers succeed.
            Assert.True(checks.Any(c => c.IsSuccess && c.Target == cloud.Rest + "root/ping"), string.Join("\n", checks.Select(c => $"{c.Name} {c.Target} {c.IsSuccess} {c.Description}")));
            // Printed when the endpoint host closes during shutdown.
            Assert.Contains("EndpointHost<Obrotro.CloudServices.ConnectivityCheck.Contracts.IConnectivityCheckProvider> : Closed.", output.ToString());
        }

        /// <summary>
        /// Two arguments are refused before any service starts: the message goes to standard error,
        /// and "Starting services." never reaches standard output.
        /// </summary>
        [Fact]
        public void MoreThanOneArgumentIsRefused()
        {
            var output = new StringBuilder();
            using var process = StartProgram("/I /H", output);

            Assert.True(process.WaitForExit(30000));
            // Read after exit; standard error is redirected but not read in the background, so all
            // of it is still there.
            Assert.Contains("Invalid number of arguments provided. Use /H for help.", process.StandardError.ReadToEnd());
            Assert.DoesNotContain("Starting services.", output.ToString());
        }

        [Fact]
        public async Task SettingsLoadAndMachineInfoIsReportedToAgentHub()
        {
            await using var cloud = await Cloud.StartAsync();
            var trace = new EventSourceLogManager();
            var secureSettings = new SecureSettings(new Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings(trace), trace, null);
            var configuration = new Configuration();
            var factory = new ServiceClientFactory(secureSettings, trace, configuration);
            var settings = SettingsFactory.CreateSettings(factory, secureSettings, trace, configuration, CancellationToken.None);
            // The factory and the settings need each other: the settings are built from the
            // factory and then handed back to it, before InitAsync and ReportOnStartup use the
            // factory.
            factory.Settings = settings;

            await settings.InitAsync(CancellationToken.None);
            await MachineInfo.ReportOnStartup(factory, settings, trace, CancellationToken.None, null, 1);

            // The report posted by ReportOnStartup is read back from the Cloud route for edge
            // server es-1.
            var machineInfo = JsonNode.Parse(await cloud.GetAsync("edgeservers/es-1/machineinfo"));
            Assert.Equal(Environment.MachineName, (string)machineInfo["name"]);
            Assert.Equal((uint)Environment.ProcessorCount, (uint)machineInfo["numberOfLogicalProcessors"]);
            // The messaging address is the SignalBus base address with /signalbus appended.
            Assert.Equal(cloud.SignalBus.BaseAddress + "/signalbus", settings.MessagingAddress);
        }

        [Fact]
        public async Task RemoteCommandsOverSignalBusAreAnsweredAndHealthDataIsPosted()
        {
            await using var cloud = await Cloud.StartAsync();
            // Only the first item is kept, to be closed in the finally block.
            var (privileged, _) = PrivilegedService.Start();
            using var cancellation = new CancellationTokenSource();
            using var host = new AgentWatchDogHost(cancellation.Token);
            // StartAsync runs until the host stops, so it runs on the thread pool and is awaited
            // in finally after Cancel and Stop.
            var run = Task.Run(() => host.StartAsync(AgentWatchDogMode.Normal));
            try
            {
                // Commands are sent only once the watchdog holds exactly one connection on its
                // watchdog/es-1 namespace.
                await WaitUntil(() => cloud.SignalBus.Relay.CountConnections("watchdog/es-1") == 1);
                var replies = new ConcurrentDictionary<string, RemoteCommand>();
                var socket = new Uri(cloud.SignalBus.BaseAddress.Replace("http://", "ws://") + "/signalbus");
                // The portal's handler records each reply under its request's MessageId and sends
                // no message back; the dictionary is concurrent because the handler may run on
                // threads other than the test's.
                using var portal = new SignalBusConnection(new ConnectionParameters(socket, new NoAuthentication(Cloud.Customer), "portal", TimeSpan.Zero), p =>
                {
                    replies[p.Request.MessageId] = JsonConvert.DeserializeObject<RemoteCommand>(Encoding.UTF8.GetString(p.Request.Payload));
                    return Task.FromResult<Message>(null);
                });
                await portal.OpenAsync(CancellationToken.None);

                var requestId = Guid.NewGuid().ToString();
                // Three commands: Ping, a type the watchdog does not implement, and a health-data
                // request carrying the RequestId that the posted health data is later matched by.
                await Send(portal, "m-ping", new RemoteCommand { Type = "Ping" });
                await Send(portal, "m-unknown", new RemoteCommand { Type = "Reinstall" });
                await Send(portal, "m-health", new RemoteCommand { Type = "GetHealthData", Payload = "{\"RequestId\":\"" + requestId + "\",\"Type\":1,\"InLastMinutes\":5}" });
                await WaitUntil(() => replies.Count == 3);

                // Ping answers with the text "true"; the unknown type comes back with its own
                // Type, and with the default message of NotImplementedException as Payload.
                Assert.Equal("true", replies["m-ping"].Payload);
                Assert.Equal("Reinstall", replies["m-unknown"].Type);
                Assert.Equal(new NotImplementedException().Message, replies["m-unknown"].Payload);
                // The immediate reply only confirms the queued request by its RequestId; the
                // results arrive later through AgentHub.
                var queued = JsonNode.Parse(replies["m-health"].Payload);
                Assert.Equal(requestId, (string)queued["HealthData"]["RequestDetail"]["RequestId"]);

                // The queued job runs the connectivity checks and posts them to AgentHub.
                JsonNode posted = null;
                // HealthData assigns posted while polling, so the asserts read the match that
                // ended the wait.
                await WaitUntil(() => (posted = HealthData(cloud, requestId)) != null, 120);
                Assert.Equal(Cloud.EdgeServerId, (string)posted["edgeServerId"]);
                // Both the AgentHub ping and the SignalBus address must be among the successful
                // checks.
                Assert.Contains(posted["connectivityCheckResults"]["results"].AsArray(), r => (bool)r["isSuccess"] && (string)r["targetUri"] == cloud.Rest + "root/ping");
                Assert.Contains(posted["connectivityCheckResults"]["results"].AsArray(), r => (bool)r["isSuccess"] && (string)r["targetUri"] == cloud.SignalBus.BaseAddress + "/signalbus");
            }
            finally
            {
                // Cancel, Stop, then await run, so the host task has ended before the privileged
                // service is closed.
                cancellation.Cancel();
                host.Stop();
                await run;
                privileged.Close();
            }
        }

        [Fact]
        public async Task UnreachableMessagingServiceIsWrittenAsDisablingTheConnector()
        {
            await using var cloud = await Cloud.StartAsync();
            // Nothing listens on port 1, as when the SignalBus service is stopped.
            await cloud.PutAsync("endpoints/connecturl", "{\"MessagingConnectUrl\":\"http://127.0.0.1:1/signalbus\"}");
            var (privileged, _) = PrivilegedService.Start();
            using var cancellation = new CancellationTokenSource();
            using var host = new AgentWatchDogHost(cancellation.Token);
            var run = Task.Run(() => host.StartAsync(AgentWatchDogMode.Normal));
            try
            {
                // The status checker looks a minute after the start, by when the log folder is there.
                await Task.Delay(TimeSpan.FromSeconds(55));
                // Searches the text of the watchdog's log files under the run folder, as gathered
                // by Logs.
                await WaitUntil(() => Logs().Contains("Disabled the connector because there were errors in retrieving the messaging service uri http://127.0.0.1:1/signalbus."), 60);
            }
            finally
            {
                cancellation.Cancel();
                host.Stop();
                await run;
                privileged.Close();
            }
        }

        [Fact]
        public async Task MessageLoopReportsAnEmptyMessageDoneAndAnUnsignedUpgradeFailed()
        {
            await using var cloud = await Cloud.StartAsync(pollingMilliseconds: 1000);
            var (privileged, service) = PrivilegedService.Start();
            // Off Windows this is a single folder whose name contains the backslashed part; the
            // finally block deletes it.
            var installers = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\WorkspaceCloud\InstallExes";
            // The download route serves a small JSON body rather than a signed installer.
            await cloud.PutAsync("downloads/cwcconnector.exe", "{\"installer\":\"not signed\"}");
            var upgrade = new
            {
                BootstrapperInformation = new { Name = "cwcconnector.exe", ExpectedVersion = "9.0.0.0", Location = cloud.Route("downloads/cwcconnector.exe"), Signature = "00" }
            };
            // The message ids 1-empty and 2-upgrade are the keys the reports are read back by.
            await cloud.PostAsync("edgeservers/es-1/messages", "{\"id\":\"1-empty\",\"messageId\":\"" + Guid.NewGuid() + "\",\"type\":0}");
            // The upgrade information is serialized to JSON and then written as a JSON string
            // literal, so "information" holds escaped JSON text rather than an object.
            await cloud.PostAsync("edgeservers/es-1/messages", "{\"id\":\"2-upgrade\",\"messageId\":\"" + Guid.NewGuid() + "\",\"type\":3,\"information\":" + JsonConvert.ToString(JsonConvert.SerializeObject(upgrade)) + "}");

            using var cancellation = new CancellationTokenSource();
            using var host = new AgentWatchDogHost(cancellation.Token);
            // DisableWcfEndpoints runs the host without its WCF endpoints, so only the message
            // loop is under test.
            var run = Task.Run(() => host.StartAsync(AgentWatchDogMode.DisableWcfEndpoints));
            try
            {
                JsonNode empty = null, failed = null;
                // Both reports must exist; the && leaves failed unread until empty has arrived.
                await WaitUntil(() => (empty = Report(cloud, "1-empty")) != null && (failed = Report(cloud, "2-upgrade")) != null, 120);

                // Status 1 for the empty message and 0 for the upgrade, which the test name calls
                // done and failed.
                Assert.Equal(1, (int)empty["status"]);
                Assert.Equal(0, (int)failed["status"]);
                // The report's information is again a JSON string and is parsed a second time.
                var information = JsonNode.Parse((string)failed["information"]);
                Assert.Equal((int)FailedUpgradeReason.DownloadsFailed, (int)information["FailedReason"]);
                Assert.Contains("None of the planned entities can be downloaded", (string)information["ErrorMessage"]);
                // The installer was fetched through BITS, then refused for its missing signature, so nothing was installed.
                Assert.True(File.Exists(Path.Combine(installers, "cwcconnector.exe")));
                Assert.Contains("/downloads/cwcconnector.exe using BITS", Logs());
                Assert.DoesNotContain("falling back to HttpClient", Logs());
                // The privileged service recorded no InstallMsi call.
                Assert.DoesNotContain(nameof(Obrotro.CloudServices.AgentFoundation.Common.Contracts.IPrivilegedCmdProvider.InstallMsi), service.Calls);
            }
            finally
            {
                cancellation.Cancel();
                host.Stop();
                await run;
                privileged.Close();
                // Off Windows the installer folder and its backup folder are two folders whose names hold backslashes.
                Directory.Delete(installers, true);
                // Off Windows the backup folder is a separate folder, so it needs a delete of its
                // own.
                Directory.Delete(installers + @"\InstallExesBackup", true);
            }
        }

        [Fact]
        public void OnlyAdministratorsMayRecreateAServiceHostWhileNetworkServiceKeepsTheConfigurationReads()
        {
            // claims.Get returns the operation paths allowed for one SID; one path is checked for
            // each of the two SIDs.
            var claims = new Obrotro.CloudServices.AgentWatchDog.Wcf.AgentWatchDogContractClaims();

            // The authorization policy looks the caller's SIDs up: S-1-5-20 is NetworkService, S-1-5-32-544 the Administrators.
            Assert.DoesNotContain("/Foundation/Recovery/RecreateServiceHost", claims.Get("S-1-5-20"));
            Assert.Contains("/Foundation/GetCloudConfiguration/GetCustomerName", claims.Get("S-1-5-20"));
            Assert.Contains("/Foundation/Recovery/RecreateServiceHost", claims.Get("S-1-5-32-544"));
        }

        [Theory]
        [InlineData("trust", false, "https://trust.branch.example/acme")]
        [InlineData("agenthub", true, "https://agenthub.global.example/acme")]
        [InlineData("agenthub", false, "https://agenthub.regional.example/acme")]
        public async Task ServiceAddressesPreferTheBranchFormatThenTheGlobalOne(string service, bool global, string expected)
        {
            await using var cloud = await Cloud.StartAsync();
            // Written before the settings below are created.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation"))
            {
                key.SetValue("ServiceAddressFormat", "https://service.regional.example");
                key.SetValue("ServiceAddressFormatGlobal", "https://service.global.example");
                key.SetValue("BranchIntegrationServiceAddressFormat", "https://service.branch.example");
                // A semicolon-separated list; registry is listed too, but no case uses it.
                key.SetValue("BranchIntegrationServices", "trust;registry");
            }

            var trace = new EventSourceLogManager();
            var secureSettings = new SecureSettings(new Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings(trace), trace, null);
            var configuration = new Configuration();
            var settings = SettingsFactory.CreateSettings(new ServiceClientFactory(secureSettings, trace, configuration), secureSettings, trace, configuration, CancellationToken.None);

            // The second argument is null in every case.
            Assert.Equal(expected, configuration.GenerateServiceUri(service, null, settings, global));
        }

        /// <summary>
        /// Standard output is appended to output under its lock, because OutputDataReceived fires
        /// on another thread; standard error is redirected and left for the caller to read.
        /// </summary>
        private static Process StartProgram(string arguments, StringBuilder output)
        {
            var program = Path.Combine(AppContext.BaseDirectory, "Obrotro.CloudServices.AgentWatchDog.dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{program}\" {arguments}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            });
            process.OutputDataReceived += (sender, args) =>
            {
                lock (output)
                {
                    // args.Data is null at the end of the stream, which appends an empty line.
                    output.AppendLine(args.Data);
                }
            };
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>The watchdog's log files of this run.</summary>
        private static string Logs()
        {
            // FileShare.ReadWrite lets the test open log files that the watchdog still has open
            // for writing; all *.log files below logs are joined in the order GetFiles returns
            // them.
            return string.Concat(Directory.GetFiles(Path.Combine(TestEnvironment.Root, "logs"), "*.log", SearchOption.AllDirectories).Select(file =>
            {
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd();
                }
            }));
        }

        private static bool Contains(StringBuilder output, string text)
        {
            // The same lock as the output handler, so ToString never runs while a line is being
            // appended.
            lock (output)
            {
                return output.ToString().Contains(text);
            }
        }

        private static Task Send(SignalBusConnection portal, string messageId, RemoteCommand message)
        {
            // The watchdog listens on the namespace watchdog/<edge server id>; each message gets a
            // new TransactionId and the caller's MessageId, which the reply is keyed by.
            return portal.SendAsync(new ProtocolMessage
            {
                TransactionId = Guid.NewGuid().ToString(),
                MessageId = messageId,
                Namespace = "watchdog/" + Cloud.EdgeServerId,
                Payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message))
            });
        }

        private static JsonNode HealthData(Cloud cloud, string requestId)
        {
            // .Result blocks because the wait conditions are synchronous; a null answer means no
            // list yet, and the null-conditional skips items without requestDetail.
            var list = cloud.GetAsync("edgeservers/healthdata").Result;
            return list == null ? null : JsonNode.Parse(list)["items"].AsArray().FirstOrDefault(i => (string)i["requestDetail"]?["requestId"] == requestId);
        }

        private static JsonNode Report(Cloud cloud, string message)
        {
            // Null until the report exists, then the parsed report.
            var report = cloud.GetAsync("edgeservers/es-1/messages/" + message + "/report").Result;
            return report == null ? null : JsonNode.Parse(report);
        }

        /// <summary>The JSON form of a SignalBus remote command and of its reply.</summary>
        private sealed class RemoteCommand
        {
            /// <summary>
            /// Not set by these tests; replies are compared by Type and Payload.
            /// </summary>
            public string Id { get; set; }

            public string Type { get; set; }

            public string Payload { get; set; }
        }
    }
}

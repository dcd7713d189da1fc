/*
 * Runs each setup custom action end to end through Program.Main against a local HTTP service whose
 * routes live in a RouteStore. The registry, Windows state and named-pipe roots are redirected by
 * environment variables to a per-test temp folder. A test seeds routes or registry values and
 * hands Run a property dictionary; Run saves it through a SharedPropertyHost under a fresh
 * application id, calls Main and loads the properties back. Assertions then read the exit code,
 * the returned properties, the routes written and the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.Security.Cryptography;
using Obrotro.CloudServices.SetupTools;
using Obrotro.CloudServices.SetupTools.CustomActions;
using Obrotro.Stubs.CloudServices;
using Xunit;

namespace SetupTools.CustomActions.Tests
{
    /// <summary>
    /// The custom actions run as the setup bundle runs them: Program.Main with a command line, the shared properties
    /// held by a SharedPropertyHost, the cloud services, registry and local services standing in.
    /// </summary>
    public sealed class CustomActionsTests : IAsyncLifetime
    {
        /// <summary>
        /// Registry path that the tests seed and read back for the agent settings.
        /// </summary>
        private const string AgentFoundationKey = @"Software\Obrotro\CloudServices\AgentFoundation";
        /// <summary>
        /// An instance field, so each test, which xUnit runs on a new instance, gets its own folder
        /// and removes it in DisposeAsync.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ca-tests-" + Guid.NewGuid().ToString("N"));
        private readonly RouteStore _cloud = new RouteStore();
        private WebApplication _app;
        private string _serviceAddressFormat;

        /// <summary>
        /// Static, so every test in the run uses the same edge server id; the route and registry
        /// checks build their expected paths from it.
        /// </summary>
        private static readonly string EdgeServerId = Guid.NewGuid().ToString();

        public async Task InitializeAsync()
        {
            // These variables are process-wide and point at this test's folder for as long as the
            // test runs.
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(_folder, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(_folder, "windows"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Path.Combine(_folder, "pipes"));
            Directory.CreateDirectory(Path.Combine(_folder, "pipes"));
            // The Trust:Clients:client-1=secret switch gives the server a client whose id and
            // secret match the ClientId and ClientSecret that Properties passes.
            _app = CloudServicesStandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--Trust:Clients:client-1=secret" }, _cloud);
            await _app.StartAsync();
            // The base address, ending in a slash, serves as the service address format and as the
            // prefix for DownloadUrl.
            _serviceAddressFormat = CloudServicesStandIn.BaseAddress(_app).ToString();
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
            Directory.Delete(_folder, true);
        }

        /// <summary>Runs the action with the properties the setup host holds, and returns the exit code and the
        /// properties afterwards.</summary>
        private (int ExitCode, IDictionary<string, string> Properties) Run(string action, IDictionary<string, string> properties, bool quiet = true)
        {
            // A fresh id per call keeps each run's shared properties apart.
            var applicationId = Guid.NewGuid().ToString("N");
            using (new SharedPropertyHost(applicationId))
            {
                var manager = new SharedPropertyManager(applicationId);
                manager.Save(properties);
                // Main runs while the host is still open. Loading afterwards, still inside the
                // using block, returns whatever the action saved, including changed and new keys.
                var exitCode = Program.Main(new[] { "Action=" + action, "LogPath=" + Path.Combine(_folder, action + ".log"), "ApplicationId=" + applicationId, "Quiet=" + quiet });
                return (exitCode, manager.Load());
            }
        }

        /// <summary>
        /// The customer name sets the route prefix the actions use: acme reads root/customers/acme,
        /// and hub registers under hub/edgeservers.
        /// </summary>
        private Dictionary<string, string> Properties(string customer) => new Dictionary<string, string>
        {
            ["Reconfigure"] = "true",
            ["EdgeServerId"] = EdgeServerId,
            ["CustomerName"] = customer,
            ["ServiceAddressFormat"] = _serviceAddressFormat,
            ["ClientId"] = "client-1",
            ["ClientSecret"] = "secret"
        };

        [Fact]
        public void CommandLine_WithoutLogPath_IsInvalid()
        {
            // There is no LogPath switch, so Main rejects the command line with -1.
            Assert.Equal(-1, Program.Main(new[] { "Action=Null" }));
        }

        [Fact]
        public void AuthenticateCwsUser_QuietInstall_ResolvesTheCustomerAndRegistersTheConnectorKey()
        {
            // Two customers are stored so the action must pick the one named acme; its orgId and
            // serviceProfile come back as CustomerOrgId and ServiceProfileName.
            _cloud.Put("root/customers/acme", "{\"name\":\"acme\",\"orgId\":\"org-1\",\"geo\":\"\",\"serviceProfile\":\"Standard\"}");
            _cloud.Put("root/customers/globex", "{\"name\":\"globex\",\"orgId\":\"org-2\"}");

            var (exitCode, properties) = Run("AuthenticateCwsUser", Properties("acme"));

            Assert.Equal(0, exitCode);
            Assert.Equal("org-1", properties["CustomerOrgId"]);
            Assert.Equal("Standard", properties["ServiceProfileName"]);
            // The public key is filed under the customer name and the edge server id, while the
            // matching private key stays in the properties.
            Assert.True(_cloud.TryGet("acme/publicKeys/EdgeService/" + EdgeServerId, out var keys));
            Assert.Contains("\"items\":[\"", keys);
            Assert.False(string.IsNullOrEmpty(properties["AuthenticationPrivateKey"]));
        }

        [Fact]
        public void AuthenticateCwsUser_RepeatedRun_ReplacesTheSavedConnectorKey()
        {
            _cloud.Put("root/customers/again", "{\"name\":\"again\",\"orgId\":\"org-3\"}");
            var properties = Properties("again");
            // A key saved by an earlier run must be replaced, not reused.
            properties["AuthenticationPrivateKey"] = "old-key";

            var (exitCode, saved) = Run("AuthenticateCwsUser", properties);

            Assert.Equal(0, exitCode);
            Assert.NotEqual("old-key", saved["AuthenticationPrivateKey"]);
        }

        [Fact]
        public void AuthenticateCwsUser_ManualInstall_FailsTheConfiguration()
        {
            var (exitCode, properties) = Run("AuthenticateCwsUser", Properties("manual"), quiet: false);

            // quiet: false is a manual install, which this action refuses with exit code 1729 and
            // a description saved back to the properties.
            Assert.Equal(1729, exitCode);
            Assert.Equal("AuthenticateCwsUser Failed: Manual installation is not supported", properties["ConfigurationFailedDescription"]);
        }

        [Fact]
        public void CheckTermsOfService_PassesAFreshCustomer_ThenAgreesToNewTermsOnce()
        {
            var properties = Properties("tos");
            properties["AcceptTermsOfService"] = "true";
            properties["AuthenticationPrivateKey"] = CryptoServiceProvider.GenerateKeyPair().PrivateKey;

            // First run: no master terms exist, so nothing is agreed. Second run: version 3 is
            // agreed. Third run, with AcceptTermsOfService false: still exits 0 and leaves that
            // agreement in place.
            var (fresh, _) = Run("CheckTermsOfService", properties);
            Assert.False(_cloud.TryGet("tos/customertermsofservice/root", out _));
            _cloud.Put("root/mastertermsofservice", "{\"version\":\"3\"}");
            var (agreed, _) = Run("CheckTermsOfService", properties);
            properties["AcceptTermsOfService"] = "false";
            var (again, _) = Run("CheckTermsOfService", properties);

            Assert.Equal((0, 0, 0), (fresh, agreed, again));
            Assert.True(_cloud.TryGet("tos/customertermsofservice/root", out var agreement));
            Assert.Contains("\"version\":\"3\"", agreement);
        }

        [Fact]
        public void ConfigureAgentFoundation_WithMaintenanceDisabled_RegistersTheEdgeServerAndWritesTheSettings()
        {
            var properties = Properties("hub");
            properties["AuthenticationPrivateKey"] = CryptoServiceProvider.GenerateKeyPair().PrivateKey;
            properties["ServiceAddressFormatGlobal"] = _serviceAddressFormat;
            properties["DownloadUrl"] = _serviceAddressFormat + "downloads";
            properties["CustomerOrgId"] = "org-1";
            properties["Environment"] = "Staging";
            // DisableMaintenance=true appears on the registered edge server as upgradeDisabled
            // true, and Environment=Staging appears as a Staging registry value.
            properties["DisableMaintenance"] = "true";

            var (exitCode, _) = Run("ConfigureAgentFoundation", properties);

            Assert.Equal(0, exitCode);
            Assert.True(_cloud.TryGet("hub/edgeservers/" + EdgeServerId, out var edgeServer));
            Assert.Contains("\"upgradeDisabled\":true", edgeServer);
            using var key = Registry.LocalMachine.OpenSubKey(AgentFoundationKey);
            Assert.Equal(EdgeServerId, key.GetValue("EdgeServerId"));
            Assert.Equal("true", key.GetValue("Staging"));
        }

        private sealed class BootstrapProvider : IBootstrapProvider
        {
            /// <summary>
            /// Set by the pipe call, so the test can check the signing key after the host closes.
            /// </summary>
            public string SigningKey { get; private set; }

            public void SetSigningKey(string signingKey) => SigningKey = signingKey;
        }

        [Fact]
        public void ConfigureInstallSuccess_HandsTheSigningKeyToAgentSystem_AndMarksTheInstallConfigured()
        {
            Registry.LocalMachine.CreateSubKey(AgentFoundationKey).Dispose();
            var provider = new BootstrapProvider();
            var host = new ServiceHost(provider);
            // A ServiceHost given an object instance needs single instance mode for calls to reach
            // that provider.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(IBootstrapProvider), new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new Uri("net.pipe://localhost/AgentSystem/Bootstrap"));
            host.Open();
            var properties = Properties("done");
            properties["AuthenticationPrivateKey"] = "private-key";
            try
            {
                var (exitCode, _) = Run("ConfigureInstallSuccess", properties);

                Assert.Equal(0, exitCode);
            }
            finally
            {
                // Closed in finally so a failed run does not leave the pipe endpoint open for
                // later tests.
                host.Close();
            }

            Assert.Equal("private-key", provider.SigningKey);
            using var key = Registry.LocalMachine.OpenSubKey(AgentFoundationKey);
            // Configured is stored as the integer 1, not as a string.
            Assert.Equal(1, key.GetValue("Configured"));
        }

        [Fact]
        public void UnconfigureAgentFoundation_WithoutTheWatchDog_StillRemovesTheConnectorKeys()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(AgentFoundationKey))
            {
                key.SetValue("EdgeServerId", "edge-gone");
                key.SetValue("EncryptedAuthenticationPrivateKey", "sealed-key");
            }

            var (exitCode, _) = Run("UnconfigureAgentFoundation", Properties("gone"));

            Assert.Equal(0, exitCode);
            // The whole CloudServices key is gone afterwards, not only the seeded values.
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\CloudServices"));
        }
    }
}

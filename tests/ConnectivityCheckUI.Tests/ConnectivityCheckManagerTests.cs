/*
 * Tests ConnectivityCheckManager against a LocalServer on loopback, whose service-ping and
 * installer paths are preset by CloudServer. Each test builds shared data that points the service
 * and download URLs at that server, and sets the AdvancedConnectivityChecks registry value where
 * the run depends on it. It runs the manager through RunOnUiThread and then inspects what the
 * manager published: the return value, SharedConnectivityData.CheckStatus, Results,
 * CheckFailedErrorMessage, the logged errors and the group names passed to the progress callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.ConnectivityCheck.Shared.UI;
using Xunit;

namespace ConnectivityCheckUI.Tests
{
    public class ConnectivityCheckManagerTests
    {
        /// <summary>
        /// Paths with no route still answer 404, so tests add only the routes they need by chaining
        /// Answer.
        /// </summary>
        private static LocalServer CloudServer()
        {
            // The service pings answer "true"; an unauthenticated blob read answers 404, which the blob check expects.
            return new LocalServer()
                .Answer("/root/ping", HttpStatusCode.OK, "true")
                .Answer("/installers/agent.msi", HttpStatusCode.NotFound, string.Empty);
        }

        /// <summary>
        /// A null allowList leaves FqdnAllowlist unset. The ListLogger keeps every Error call, so a
        /// test can look for a logged failure afterwards.
        /// </summary>
        private static ConnectivityCheckSharedData SharedData(LocalServer server, string allowList = null)
        {
            return new ConnectivityCheckSharedData
            {
                GalnozoServiceUrlFormat = server.BaseAddress,
                DownloadUrl = server.BaseAddress + "installers/agent.msi",
                FqdnAllowlist = allowList,
                Logger = new ListLogger(),
            };
        }

        /// <summary>
        /// The value stays in the registry store after the test, so each test whose outcome depends
        /// on it writes it first rather than relying on the previous test.
        /// </summary>
        private static void SetAdvancedChecks(int value)
        {
            using var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\CloudServices\Helper\");
            key.SetValue("AdvancedConnectivityChecks", value, RegistryValueKind.DWord);
        }

        [Fact]
        public void InitialChecks_ReachableServices_PublishSuccess()
        {
            using var server = CloudServer();
            var sharedData = SharedData(server);
            // Only the target and group of each progress call are kept; the third callback
            // argument is ignored.
            var events = new List<(string Target, string Group)>();

            var isSuccess = TestEnvironment.RunOnUiThread(() =>
                new ConnectivityCheckManager(sharedData).InitialConnectivitychecks((target, group, _) => events.Add((target, group))));

            Assert.True(isSuccess);
            Assert.True(sharedData.SharedConnectivityData.CheckStatus);
            Assert.Empty(sharedData.Results);
            Assert.Null(sharedData.CheckFailedErrorMessage);
            // Order matters here: the service ping is reported twice, before the installer URL.
            Assert.Equal(new[] { server.BaseAddress + "root/ping", server.BaseAddress + "root/ping", server.BaseAddress + "installers/agent.msi" }, events.Select(e => e.Target));
            Assert.All(events, e => Assert.Equal(Resources.Connectivity_group_initial, e.Group));
        }

        [Fact]
        public void TestConnectivity_UnreachableAllowListedHost_IsPublishedAsFailure()
        {
            SetAdvancedChecks(1);
            // ClosedPort returns a loopback port that was free a moment ago, so connecting to it
            // is refused and the allow-list check for this host fails.
            var closedHost = "127.0.0.1:" + TestEnvironment.ClosedPort();
            using var server = CloudServer()
                .Answer("/allowlist.json", HttpStatusCode.OK, "{ \"Connector Common\": { \"AllowList\": [ \"" + closedHost + "\" ] } }");
            var sharedData = SharedData(server, server.BaseAddress + "allowlist.json");
            var groups = new List<string>();
            var manager = new ConnectivityCheckManager(sharedData);

            // Results is projected inside the lambda so that its items are read on the thread that
            // created them.
            var (isSuccess, results) = TestEnvironment.RunOnUiThread(async () =>
            {
                var success = await manager.TestConnectivity((_, group, __) => groups.Add(group));
                return (success, sharedData.Results.Select(r => (r.Target, r.IsSuccess)).ToList());
            });

            Assert.False(isSuccess);
            Assert.True(manager.HasBeenRun);
            Assert.False(sharedData.SharedConnectivityData.CheckStatus);
            Assert.Null(sharedData.CheckFailedErrorMessage);
            // The allow-listed host is probed as an https root URL, and that URL is what appears
            // in Results.
            Assert.Contains(("https://" + closedHost + "/", false), results);
            // The service pings are reported through the callback but are not added to Results.
            Assert.DoesNotContain(results, r => r.Target.Contains("root/ping"));
            Assert.Contains(Resources.Connectivity_group_certificates, groups);
            Assert.Contains(Resources.Connectivity_group_fqdn, groups);
            Assert.Contains(((ListLogger)sharedData.Logger).Errors, e => e.Contains("failed check details"));
        }

        [Fact]
        public void TestConnectivity_AdvancedChecksSwitchedOff_RunsOnlyTheServiceChecks()
        {
            SetAdvancedChecks(0);
            using var server = CloudServer();
            // No allow list is served: with the advanced checks off it is never fetched.
            var sharedData = SharedData(server, server.BaseAddress + "missing.json");
            var groups = new List<string>();

            var isSuccess = TestEnvironment.RunOnUiThread(() =>
                new ConnectivityCheckManager(sharedData).TestConnectivity((_, group, __) => groups.Add(group)));

            Assert.True(isSuccess);
            // Distinct collapses the repeated reports, which leaves only the initial group.
            Assert.Equal(new[] { Resources.Connectivity_group_initial }, groups.Distinct());
        }

        [Fact]
        public void TestConnectivity_AllowListWithoutConnectorCommon_FailsTheWholeRun()
        {
            SetAdvancedChecks(1);
            // The JSON parses, but it has no "Connector Common" entry.
            using var server = CloudServer().Answer("/allowlist.json", HttpStatusCode.OK, "{ \"Other\": { \"AllowList\": [] } }");
            var sharedData = SharedData(server, server.BaseAddress + "allowlist.json");
            var manager = new ConnectivityCheckManager(sharedData);

            var isSuccess = TestEnvironment.RunOnUiThread(() => manager.TestConnectivity());

            Assert.False(isSuccess);
            Assert.True(manager.HasBeenRun);
            // This fails the whole run with the generic message, and no per-host results are
            // stored.
            Assert.Equal(Resources.Errors_RemoteConnectivityErrorExplanation, sharedData.CheckFailedErrorMessage);
            Assert.Empty(sharedData.Results);
        }

        [Fact]
        public void InitialChecks_NoServiceAddress_FailsWithTheGenericMessage()
        {
            // Neither a service URL nor a download URL is set.
            var sharedData = new ConnectivityCheckSharedData { Logger = new ListLogger() };

            var isSuccess = TestEnvironment.RunOnUiThread(() => new ConnectivityCheckManager(sharedData).InitialConnectivitychecks());

            Assert.False(isSuccess);
            Assert.Equal(Resources.Errors_RemoteConnectivityErrorExplanation, sharedData.CheckFailedErrorMessage);
            Assert.False(sharedData.SharedConnectivityData.CheckStatus);
        }
    }
}

/*
 * Runs command classes directly rather than script text: each test builds a command object, sets
 * its properties and executes it on the runspace taken from the LocalRunspace fixture.
 * ExecuteCommand returns typed results, and the overload with an out parameter also returns the
 * error records, so failures are checked without exceptions. Several command objects are built
 * once and run again after the farm or one of their own properties changes, which lets a test
 * compare before and after with the same query. Where only the effect matters, the results are
 * still enumerated with ToList. Tests change the shared farm and put things back where a later
 * check depends on them.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Net.Sockets;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Sdk;
using Xunit;

namespace XenAppSdk.Tests
{
    /// <summary>
    /// 053's command classes whose cmdlets the module lacked at first, run through 045's local
    /// runspace on the farm stand-in, one test for each group of them.
    /// </summary>
    public sealed class SdkCommandClassesTests : IClassFixture<LocalRunspace>
    {
        /// <summary>
        /// The fixture's runspace, shared by every test in the class.
        /// </summary>
        private readonly Runspace _runspace;

        /// <summary>
        /// Only the Runspace is kept from the fixture.
        /// </summary>
        public SdkCommandClassesTests(LocalRunspace local)
        {
            _runspace = local.Runspace;
        }

        [Fact]
        public void Applications_LoseAServerShowTheirIconAndAreRemoved()
        {
            // The created application object is kept so the icon lookup below can be passed an
            // object instead of a name.
            var app = Assert.Single(_runspace.ExecuteCommand(new NewXAApplicationByName(ApplicationType.ServerInstalled, "SdkTool")
            {
                CommandLineExecutable = @"C:\Tools\tool.exe",
                ServerNames = new[] { "XA-SRV01", "XA-SRV02" },
            }));

            // Takes application names and server names; PassThru returns the application report
            // with the servers that remain.
            var changed = Assert.Single(_runspace.ExecuteCommand(new RemoveXAApplicationServerByName(new[] { "SdkTool" }, new[] { "XA-SRV02" }) { PassThru = true }));
            Assert.Equal(new[] { "XA-SRV01" }, Assert.IsType<XAApplicationReport>(changed).ServerNames);

            // The icon is looked up from the application object created above.
            var icon = Assert.Single(_runspace.ExecuteCommand(new GetXAApplicationIconByObject(new[] { app })));
            Assert.Equal("SdkTool", icon.BrowserName);
            Assert.Equal(new[] { "32x32, 32 bpp" }, icon.IconFormats);

            // Lists the parameter names valid for Content applications: a content address, but no
            // executable.
            var contentParameters = _runspace.ExecuteCommand(new GetXAApplicationParameterByTypeDefault(ApplicationType.Content)).ToArray();
            Assert.Contains("ContentAddress", contentParameters);
            Assert.DoesNotContain("CommandLineExecutable", contentParameters);

            // The removed application is returned with its properties, including the executable.
            var removed = Assert.Single(_runspace.ExecuteCommand(new RemoveXAApplicationByName(new[] { "SdkTool" }) { PassThru = true }));
            Assert.Equal(@"C:\Tools\tool.exe", removed.CommandLineExecutable);
            PSDataCollection<ErrorRecord> errors;
            // Getting the removed application returns nothing and writes exactly one error.
            Assert.Empty(_runspace.ExecuteCommand(new GetXAApplicationByName { BrowserName = new[] { "SdkTool" } }, out errors));
            Assert.Single(errors);
        }

        [Fact]
        public void Applications_LoseAnAccountAndAreRenamed_SessionsStopByApplication_DriversReplicateFromASource()
        {
            // The application starts with two accounts so that one can be removed and the other
            // checked.
            _runspace.ExecuteCommand(new NewXAApplicationByName(ApplicationType.ServerInstalled, "SdkEditor")
            {
                CommandLineExecutable = @"C:\Windows\notepad.exe",
                ServerNames = new[] { "XA-SRV01" },
                Accounts = new[] { @"OBROTRO\alice", @"OBROTRO\bob" },
            }).ToList();

            // PassThru returns the report with only the remaining account.
            var changed = Assert.Single(_runspace.ExecuteCommand(new RemoveXAApplicationAccountByName(new[] { "SdkEditor" }, new[] { @"OBROTRO\alice" }) { PassThru = true }));
            Assert.Equal(new[] { @"OBROTRO\bob" }, Assert.IsType<XAApplicationReport>(changed).Accounts.Select(a => a.AccountDisplayName));
            // NewBrowserNameHint sets the browser name, and the returned object shows both new
            // names.
            var renamed = Assert.Single(_runspace.ExecuteCommand(new RenameXAApplicationByName("SdkEditor") { NewDisplayName = "SDK Editor", NewBrowserNameHint = "SdkWriter", PassThru = true }));
            Assert.Equal("SdkWriter SDK Editor", renamed.BrowserName + " " + renamed.DisplayName);

            // Only the sessions of the application named are logged off: SdkWriter has none.
            _runspace.ExecuteCommand(new StopXASessionByApplicationName { BrowserName = "SdkWriter" }).ToList();
            // The three preset Calculator sessions are still there, so stopping by application
            // touched no other application's sessions.
            Assert.Equal(3, _runspace.ExecuteCommand(new GetXASessionByApplicationName { BrowserName = "Calculator" }).Count());

            PSDataCollection<ErrorRecord> errors;
            // The same command object is run twice, first with XA-SRV02 as the source.
            var replication = new StartXAPrinterDriverReplicationByName(new[] { "HP Universal Printing PS" }, new[] { "XA-SRV03" }) { SourceServerName = "XA-SRV02", PassThru = true };
            // With XA-SRV02 as the source, nothing is returned and one ReplicateDrivers error is
            // written.
            Assert.Empty(_runspace.ExecuteCommand(replication, out errors));
            Assert.Equal("ReplicateDrivers", Assert.Single(errors).FullyQualifiedErrorId.Split(',')[0]);
            // Changing only the source on the same object turns the failure into success.
            replication.SourceServerName = "XA-SRV01";
            Assert.Equal(new[] { "HP Universal Printing PS" }, _runspace.ExecuteCommand(replication));
            // XA-SRV03 now counts among the servers that hold the driver.
            Assert.Contains("XA-SRV03", _runspace.ExecuteCommand(new GetXAServerByPrinterDriver { DriverName = new[] { "HP Universal Printing PS" } }).Select(s => s.ServerName));
        }

        [Fact]
        public void WorkerGroupServers_AreListedAndRemoved()
        {
            // The group starts with two servers so that one can be removed.
            _runspace.ExecuteCommand(new NewXAWorkerGroupByName("WG-SdkServers") { ServerNames = new[] { "XA-SRV01", "XA-SRV02" } }).ToList();
            // Built once and run before and after the removal.
            var group = new GetXAWorkerGroupServerByName(new[] { "WG-SdkServers" });

            // OrderBy makes the comparison independent of the order the servers come back in.
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, _runspace.ExecuteCommand(group).Select(s => s.ServerName).OrderBy(n => n));

            _runspace.ExecuteCommand(new RemoveXAWorkerGroupServerByName(new[] { "WG-SdkServers" }) { ServerNames = new[] { "XA-SRV02" } }).ToList();
            // Only XA-SRV01 is left, and the result still carries its group's name.
            var left = Assert.Single(_runspace.ExecuteCommand(group));
            Assert.Equal("XA-SRV01", left.ServerName);
            Assert.Equal("WG-SdkServers", left.WorkerGroupName);
        }

        [Fact]
        public void FoldersAreCopiedAndRenamed()
        {
            // The target folder must exist before a folder is copied into it.
            _runspace.ExecuteCommand(new NewXAFolderByName("Applications/SdkCopies")).ToList();

            // The copy keeps its last path segment under the target, and its new path is returned.
            Assert.Equal("Applications/SdkCopies/Accessories", Assert.Single(_runspace.ExecuteCommand(new CopyXAFolderByName(new[] { "Applications/Accessories" }, "Applications/SdkCopies"))));
            // Renaming replaces the last segment only; PassThru returns the new path.
            Assert.Equal("Applications/SdkCopies/Tools", Assert.Single(_runspace.ExecuteCommand(new RenameXAFolderByName("Applications/SdkCopies/Accessories", "Tools") { PassThru = true })));
            // Lists the child folders of the given path, which is only the renamed copy.
            Assert.Equal(new[] { "Applications/SdkCopies/Tools" }, _runspace.ExecuteCommand(new GetXAFolderByObject { FolderPath = new[] { "Applications/SdkCopies" } }));
        }

        [Fact]
        public void SessionProcesses_AreStoppedAndSessionsDisconnectAndConnectAgain()
        {
            // The sessions used here are on the local machine's name.
            string server = Environment.MachineName;
            // Reused to read session 1 again after each change.
            var session = new GetXASessionByServerName { ServerName = server, SessionId = new[] { 1 } };
            var processes = _runspace.ExecuteCommand(new GetXASessionProcessByName(server) { SessionId = 1 }).ToList();
            // The test expects these three processes in this order.
            Assert.Equal(new[] { "winlogon.exe", "wfshell.exe", "explorer.exe" }, processes.Select(p => p.ProcessName));
            // explorer's parent is wfshell; the cast gives both sides the same type for
            // Assert.Equal.
            Assert.Equal((uint)processes[1].ProcessId, processes[2].ParentId);

            // Stops explorer, the third process, leaving two.
            _runspace.ExecuteCommand(new StopXASessionProcessByObject(new[] { processes[2] })).ToList();
            Assert.Equal(2, _runspace.ExecuteCommand(new GetXASessionProcessByName(server) { SessionId = 1 }).Count());
            // Client modules are read from the session objects, and the ICA client module is among
            // them.
            Assert.Contains("wfica32.exe", _runspace.ExecuteCommand(new GetXAClientModuleByObject(_runspace.ExecuteCommand(session).ToArray())).Select(m => m.FileName));

            // Disconnects session 1 on the local server.
            _runspace.ExecuteCommand(new DisconnectXASessionByServerName(new[] { 1 }) { ServerName = server }).ToList();
            Assert.Equal(SessionConnectionState.Disconnected, Assert.Single(_runspace.ExecuteCommand(session)).State);
            // NetworkCredential is used only to turn the plain password into a SecureString.
            var dave = new PSCredential(@"OBROTRO\dave", new NetworkCredential("", "secret").SecurePassword);
            // Reconnects session 1 from the named client device with the credential.
            _runspace.ExecuteCommand(new ConnectXASessionByName(1, "DAVE-TABLET", dave) { ServerName = server }).ToList();
            var connected = Assert.Single(_runspace.ExecuteCommand(session));
            // After reconnecting, the session is active again and reports the new client name.
            Assert.Equal(SessionConnectionState.Active, connected.State);
            Assert.Equal("DAVE-TABLET", connected.ClientName);
        }

        [Fact]
        public void ServersMoveZonesAndShowTheirHotfixesLogOnsAndTrust()
        {
            // Moves XA-SRV02 into Zone-B, and PassThru reports its new zone.
            var moved = Assert.Single(_runspace.ExecuteCommand(new SetXAServerZoneByName(new[] { "XA-SRV02" }) { ZoneName = "Zone-B", ElectionPreference = ZoneElectionPreference.DefaultPreference, PassThru = true }));
            Assert.Equal("Zone-B", moved.ZoneName);
            _runspace.ExecuteCommand(new RenameXAZoneByName("Zone-B", "Zone-South")).ToList();
            // Only names starting with XA- are kept so that other servers in the zone do not
            // affect the comparison.
            Assert.Equal(new[] { "XA-SRV02", "XA-SRV03" }, _runspace.ExecuteCommand(new GetXAServerByZoneName { ZoneName = new[] { "Zone-South" } }).Select(s => s.ServerName).Where(n => n.StartsWith("XA-")).OrderBy(n => n));
            // The rename and the move are undone so that the zone list below holds only Zone-A and
            // Zone-B.
            _runspace.ExecuteCommand(new RenameXAZoneByName("Zone-South", "Zone-B")).ToList();
            _runspace.ExecuteCommand(new SetXAServerZoneByName(new[] { "XA-SRV02" }) { ZoneName = "Zone-A", ElectionPreference = ZoneElectionPreference.DefaultPreference }).ToList();
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, _runspace.ExecuteCommand(new GetXAZone()).Select(z => z.ZoneName));

            // Lists the hotfixes recorded for XA-SRV03.
            Assert.Equal(new[] { "XA650W2K8R2X64R01" }, _runspace.ExecuteCommand(new GetXAServerHotfixByName(new[] { "XA-SRV03" })).Select(h => h.HotfixName));
            _runspace.ExecuteCommand(new DisableXAServerLogOnByName(new[] { "XA-SRV01" })).ToList();
            // Disabling and then enabling logons leaves the server allowing logons, which PassThru
            // reports.
            Assert.Equal(LogOnMode.AllowLogOns, Assert.Single(_runspace.ExecuteCommand(new EnableXAServerLogOnByName(new[] { "XA-SRV01" }) { PassThru = true })).LogOnMode);
            // Four servers are expected to trust the account authority.
            Assert.Equal(4, _runspace.ExecuteCommand(new GetXAServerByAccountAuthority { AccountAuthorityName = new[] { "OBROTRO" } }).Count());
        }

        [Fact]
        public void AccountsOfAnAuthorityAndAdministratorPrivileges()
        {
            // Both servers report the same single account authority.
            Assert.Equal("OBROTRO", Assert.Single(_runspace.ExecuteCommand(new GetXAAccountAuthorityByServerName(new[] { "XA-SRV01", "XA-SRV03" }))).PrimaryName);
            // AccountType limits the listing to groups.
            Assert.Equal(new[] { "Domain Users", "Farm Operators" },
                _runspace.ExecuteCommand(new GetXAAccountByAccountAuthority(new[] { "OBROTRO" }) { AccountType = AccountTypes.Group }).Select(a => a.AccountName));

            // A custom administrator starts with one farm privilege.
            _runspace.ExecuteCommand(new NewXAAdministratorByName(@"OBROTRO\helpdesk") { AdministratorType = AdministratorType.Custom, FarmPrivileges = new[] { FarmPrivilege.ViewFarm } }).ToList();
            _runspace.ExecuteCommand(new AddXAAdministratorPrivilegeByName(new[] { @"OBROTRO\helpdesk" }) { FarmPrivileges = new[] { FarmPrivilege.LogOnConsole } }).ToList();
            // The added privilege follows the first in the listing.
            Assert.Equal(new[] { FarmPrivilege.ViewFarm, FarmPrivilege.LogOnConsole }, _runspace.ExecuteCommand(new GetXAAdministratorPrivilegeByName(new[] { @"OBROTRO\helpdesk" })));
            // With Current set, the test expects no privileges to be listed.
            Assert.Empty(_runspace.ExecuteCommand(new GetXAAdministratorPrivilegeByCurrentAdmin { Current = true }));
        }

        [Fact]
        public void LoadEvaluatorsAndPolicies_AreWrittenAndResolved()
        {
            // Each rule takes two values.
            _runspace.ExecuteCommand(new NewXALoadEvaluatorByName("LE-Sdk") { CpuUtilization = new[] { 10, 90 } }).ToList();
            // Set changes only the memory rule; PassThru returns the whole evaluator.
            var changed = Assert.Single(_runspace.ExecuteCommand(new SetXALoadEvaluatorByName(new[] { "LE-Sdk" }) { MemoryUsage = new[] { 20, 80 }, PassThru = true }));
            // The CPU rule written at creation is unchanged by Set.
            Assert.Equal(new[] { 10, 90 }, changed.CpuUtilization);
            Assert.Equal(new[] { 20, 80 }, changed.MemoryUsage);
            // The test expects XA-SRV01 to report a load above zero.
            Assert.True(Assert.Single(_runspace.ExecuteCommand(new GetXAServerLoadByName { ServerName = new[] { "XA-SRV01" } })).Load > 0);

            // Copying a preset policy gives a working copy that can be disabled without touching
            // the source.
            var copy = Assert.Single(_runspace.ExecuteCommand(new CopyXALoadBalancingPolicyByName(new[] { "Streamed Apps" })));
            Assert.False(Assert.Single(_runspace.ExecuteCommand(new DisableXALoadBalancingPolicyByObject(new[] { copy }) { PassThru = true })).Enabled);
            // Built once and run again after the policy is enabled.
            var resultant = new GetXAResultantLoadBalancingPolicyByName(new[] { copy.PolicyName });
            // While the copy is disabled, its streaming setting does not show in the resultant
            // policy.
            Assert.Equal(PolicyConfigurationState.NotConfigured, Assert.Single(_runspace.ExecuteCommand(resultant)).StreamingDeliveryProtocolState);
            _runspace.ExecuteCommand(new EnableXALoadBalancingPolicyByObject(new[] { copy })).ToList();
            // Once the copy is enabled, its Enabled setting shows in the resultant policy.
            Assert.Equal(PolicyConfigurationState.Enabled, Assert.Single(_runspace.ExecuteCommand(resultant)).StreamingDeliveryProtocolState);

            // Which policies apply depends on the client IP; the same object is rerun with another
            // address.
            var applied = new GetXAAppliedLoadBalancingPolicyByServerName { ServerName = "XA-SRV01", ClientIPAddress = "10.20.1.5" };
            Assert.Contains("Branch Offices", _runspace.ExecuteCommand(applied).Select(p => p.PolicyName));
            applied.ClientIPAddress = "192.168.1.5";
            // With an address outside its filter, Branch Offices does not apply.
            Assert.DoesNotContain("Branch Offices", _runspace.ExecuteCommand(applied).Select(p => p.PolicyName));
        }

        [Fact]
        public void FileTypesAreUpdatedFromAServerAndByHand()
        {
            // Reads the file types from XA-SRV01 into the farm.
            _runspace.ExecuteCommand(new UpdateXAFileTypeByName(new[] { "XA-SRV01" })).ToList();
            // Adds a file type by hand with its extension and description.
            _runspace.ExecuteCommand(new UpdateXAFileTypeByObject("SdkDoc", new[] { ".sdkdoc" }) { Description = "SDK document" }).ToList();

            // Farm = true lists the farm's file types, which hold both the server's and the
            // hand-added ones.
            var farm = _runspace.ExecuteCommand(new GetXAFileTypeByFarm { Farm = true }).Select(t => t.FileTypeName).ToList();
            Assert.Contains("AcroExch.Document", farm);
            Assert.Contains("SdkDoc", farm);
            // The file types opened by one program, in the returned order.
            Assert.Equal(new[] { "txtfile", "htmlfile" }, _runspace.ExecuteCommand(new GetXAFileTypeByProgramLocation(@"C:\Windows\notepad.exe")).Select(t => t.FileTypeName));
        }

        [Fact]
        public void ConfigurationLogIsReadAndItsDatabaseTested()
        {
            // Port 0 lets the system choose a free port; whether this listener is running decides
            // if the database counts as reachable.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var user = new PSCredential("cfglog", new NetworkCredential("", "secret").SecurePassword);
            // The log database points at the listener's port with native authentication and the
            // credential built above.
            _runspace.ExecuteCommand(new SetXAConfigurationLog
            {
                LoggingEnabled = true,
                DatabaseType = DatabaseType.SqlServer,
                AuthenticationMode = AuthenticationMode.Native,
                ConnectionString = "Server=127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + ";Database=cfglog",
                DatabaseUser = user,
            }).ToList();

            Assert.Equal(DatabaseType.SqlServer, Assert.Single(_runspace.ExecuteCommand(new GetXAConfigurationLog())).DatabaseType);
            // The database test returns true while the listener accepts connections.
            Assert.True(Assert.Single(_runspace.ExecuteCommand(new TestXAConfigurationLog(user))));
            // After the listener stops, the same test returns false and writes one error.
            listener.Stop();
            PSDataCollection<ErrorRecord> errors;
            Assert.False(Assert.Single(_runspace.ExecuteCommand(new TestXAConfigurationLog(user), out errors)));
            // Only the start of the message is checked.
            Assert.Contains("Cannot reach", Assert.Single(errors).Exception.Message);
        }

        [Fact]
        public void PrinterDriversAreReplicatedAutomatically()
        {
            // Adds an auto-replication entry with XA-SRV03 as the source.
            _runspace.ExecuteCommand(new AddXAAutoReplicatedPrinterDriverByName("Canon Generic PCL6 Driver") { SourceServerName = "XA-SRV03" }).ToList();
            // Updates the printer drivers on XA-SRV03.
            _runspace.ExecuteCommand(new UpdateXAPrinterDriverByName { ServerName = new[] { "XA-SRV03" } }).ToList();

            // The entry is listed with the driver and server name it was added with.
            Assert.Contains(_runspace.ExecuteCommand(new GetXAAutoReplicatedPrinterDriverByName()), d => d.DriverName == "Canon Generic PCL6 Driver" && d.ServerName == "XA-SRV03");
        }
    }
}

/*
 * Runs the SDK cmdlets inside one shared local PowerShell runspace and checks what they return
 * from the farm reached through the commands service. The LocalRunspace class fixture creates that
 * runspace once for the whole test class. Each test either calls ExecuteCommand with a typed
 * command object or calls ExecutePipeline with a chain of commands. The farm keeps its state
 * between tests, so an application created by one test can still be seen by later ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Sdk;
using Xunit;

// The farm stand-in is one per process: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XenAppSdk.Tests
{
    /// <summary>The local runspace of 045 with the XenApp and common-command modules, shared by the tests.</summary>
    public sealed class LocalRunspace : IDisposable
    {
        /// <summary>
        /// Built once when xUnit creates the class fixture, so every test in XenAppSdkTests
        /// receives this same runspace.
        /// </summary>
        public Runspace Runspace { get; } = ObrotroRunspaceFactory.CreateLocalRunspace();

        public void Dispose()
        {
            // xUnit calls this after the last test of the class has finished.
            Runspace.Dispose();
        }
    }

    /// <summary>
    /// 053's generators run through 045 on the cmdlets, which reach the farm stand-in through the
    /// commands service. The farm is one per process, so these run one after another.
    /// </summary>
    public sealed class XenAppSdkTests : IClassFixture<LocalRunspace>
    {
        private readonly Runspace _runspace;

        public XenAppSdkTests(LocalRunspace local)
        {
            _runspace = local.Runspace;
        }

        [Fact]
        public void BothModulesAreLoadedIntoTheLocalRunspace()
        {
            // Piping into Select-Object -ExpandProperty Name turns the module objects into plain
            // name strings for Assert.Contains.
            var modules = _runspace.ExecutePipeline<string>(new Command("Get-Module"), new Command("Select-Object") { Parameters = { { "ExpandProperty", "Name" } } });

            Assert.Contains("Obrotro.XenApp.Commands", modules);
            Assert.Contains("Obrotro.Common.Commands", modules);
        }

        [Fact]
        public void GetServersByName()
        {
            var servers = _runspace.ExecuteCommand(new GetXAServerByName { ServerName = new[] { "XA-SRV01", "XA-SRV03" } }).ToArray();

            // The comparison is ordered, so the servers must come back in the order they were
            // requested; joining name and zone checks both fields in one pass.
            Assert.Equal(new[] { "XA-SRV01/Zone-A", "XA-SRV03/Zone-B" }, servers.Select(s => s.ServerName + "/" + s.ZoneName));
        }

        [Fact]
        public void NewApplicationThenSetItByObject()
        {
            // Assert.Single fails unless exactly one application is returned, and that object is
            // then fed to the Set command.
            var created = Assert.Single(_runspace.ExecuteCommand(new NewXAApplicationByName(ApplicationType.ServerInstalled, "Notepad")
            {
                CommandLineExecutable = @"C:\Windows\notepad.exe",
                ServerNames = new[] { "XA-SRV02" },
            }));
            Assert.Equal("Notepad", created.BrowserName);

            // PassThru asks the Set command to write the changed application out, and
            // Assert.Single needs exactly one result.
            var changed = Assert.Single(_runspace.ExecuteCommand(new SetXAApplicationByObject(new[] { created }) { Description = "Text editor", PassThru = true }));

            Assert.Equal("Text editor", changed.Description);
            // Reading the application again by name shows the description was stored in the farm,
            // not only set on the returned object.
            Assert.Equal("Text editor", Assert.Single(_runspace.ExecuteCommand(new GetXAApplicationByName { BrowserName = new[] { "Notepad" } })).Description);
        }

        [Fact]
        public void LegacyImportHandsBackEachNewApplication()
        {
            // A GUID file name in the temp folder keeps this run from colliding with other files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // Each name becomes both AppName and BrowserName, and name + ".exe" becomes the
            // command line; for example, "LegacyCalc" gives "LegacyCalc.exe".
            var apps = new[] { "LegacyCalc", "LegacyNotes" }.Select(n => new AppCmoBaseState
            {
                AppName = n, BrowserName = n, CommandLine = n + ".exe", AppType = ApplicationType.ServerInstalled, AppTypes = new[] { AppProtocolTypes.InstalledIca },
                ServerBindings = new[] { new AppServerBinding { ServerName = "XA-SRV01" } },
            }).ToArray();
            // The using statement closes the writer, so the XML is complete before the import
            // reads it.
            using (var writer = new StreamWriter(path)) new System.Xml.Serialization.XmlSerializer(typeof(AppCmoBaseState[])).Serialize(writer, apps);
            try
            {
                var imported = _runspace.ExecuteCommand(new ImportXALegacyApplicationByName(path)).ToArray();

                // The expected strings come from the states above, in file order, with CommandLine
                // read back as CommandLineExecutable.
                Assert.Equal(new[] { "LegacyCalc LegacyCalc.exe", "LegacyNotes LegacyNotes.exe" }, imported.Select(a => a.BrowserName + " " + a.CommandLineExecutable));
            }
            finally
            {
                // The finally block removes the temp file even if the import or the assertion
                // throws.
                File.Delete(path);
            }
        }

        [Fact]
        public void GetSessionsOfAServer()
        {
            var sessions = _runspace.ExecuteCommand(new GetXASessionByServerName { ServerName = "XA-SRV01" });

            // OrderBy makes the check independent of the order in which sessions are returned.
            Assert.Equal(new[] { @"OBROTRO\alice", @"OBROTRO\bob" }, sessions.Select(s => s.AccountName).OrderBy(n => n));
        }

        [Fact]
        public void PipelineOfServersIntoSessions()
        {
            // The session command has no ServerName of its own, so it takes the server from the
            // objects piped in.
            var sessions = _runspace.ExecutePipeline(new GetXAServerByName { ServerName = new[] { "XA-SRV02" } }.Command, new GetXASessionByServerName());

            var session = Assert.Single(sessions);
            Assert.Equal(@"OBROTRO\carol", session.AccountName);
            Assert.Equal("XA-SRV02", session.ServerName);
        }

        [Fact]
        public void FailingCommandHandsBackItsErrors()
        {
            PSDataCollection<ErrorRecord> errors;
            // This overload returns the error records through errors; the test expects an empty
            // result and one record, not an exception.
            var servers = _runspace.ExecuteCommand(new GetXAServerByName { ServerName = new[] { "XA-NOSUCH" } }, out errors);

            Assert.Empty(servers);
            var error = Assert.Single(errors);
            Assert.Contains("XA-NOSUCH", error.Exception.Message);
        }
    }
}

/*
 * Covers zones, the XenApp: provider drive, server selection, the worker-group lifecycle, the farm
 * and applications, sessions and parameter validation, all through one ModuleRunspace shared by
 * the class. The farm state persists across tests and classes in the process. The new application
 * stays in it, and the worker-group test needs every WG- group from other tests to be gone.
 */
using System.Linq;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The XenApp cmdlets on the farm stand-in, one job group each. The farm is one per process,
    /// so the tests of this class run one after another.
    /// </summary>
    public sealed class XenAppCommandsTests : IClassFixture<ModuleRunspace>
    {
        private readonly ModuleRunspace _pwsh;

        public XenAppCommandsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        [Fact]
        public void Zones_AreListedByNameAndInTheXenAppDrive()
        {
            // Sort-Object makes the comparison independent of listing order.
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, _pwsh.Strings("(Get-XAZone).ZoneName | Sort-Object"));
            // Zone-B's data collector is XA-SRV03.
            Assert.Equal(new[] { "XA-SRV03" }, _pwsh.Strings("(Get-XAZone Zone-B).DataCollector"));

            // The drive root lists a Zones folder among its children.
            Assert.Contains("Zones", _pwsh.Strings("Get-ChildItem XenApp:/"));
            // The same two zones come back through the drive as through Get-XAZone.
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, _pwsh.Strings("(Get-ChildItem XenApp:/Zones).ZoneName | Sort-Object"));
        }

        /// <summary>Each child of a XenApp: folder is written with its own path, not its parent's.</summary>
        [Fact]
        public void DriveChildren_CarryTheirOwnPaths()
        {
            // PSChildName of each child is its own zone name; a parent's path would give "Zones"
            // twice.
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, _pwsh.Strings("(Get-ChildItem XenApp:/Zones).PSChildName | Sort-Object"));
        }

        /// <summary>Each item that Get-Item expands a XenApp: pattern to is the one its path names.</summary>
        [Fact]
        public void DriveItems_AreTheOnesTheirPathsName()
        {
            // No Sort-Object is used here, so the wildcard must expand to both zones in this
            // order.
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, _pwsh.Strings("(Get-Item XenApp:/Zones/Zone-*).ZoneName"));
        }

        /// <summary>An item of the XenApp: drive is found by its plain path.</summary>
        [Fact]
        public void DriveItems_AreFoundByTheirPaths()
        {
            // A full path with no wildcard resolves to exactly one item.
            Assert.Equal(new[] { "Zone-B" }, _pwsh.Strings("(Get-Item XenApp:/Zones/Zone-B).ZoneName"));
        }

        [Fact]
        public void Servers_AreSelectedByZoneAndByWildcard()
        {
            // No sorting is done, so the order is asserted too: XA-SRV03 comes first, then the
            // local machine.
            Assert.Equal(new[] { "XA-SRV03", System.Environment.MachineName }, _pwsh.Strings("(Get-XAServer -ZoneName Zone-B).ServerName"));
            // The PowerShell wildcard [12] matches one character, 1 or 2, so XA-SRV03 is left out.
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, _pwsh.Strings("(Get-XAServer XA-SRV0[12]).ServerName | Sort-Object"));
        }

        [Fact]
        public void WorkerGroups_AreCreatedChangedRenamedAndRemoved()
        {
            // Each step of create, change and rename uses -PassThru so its result can be checked
            // without a separate read.
            Assert.Equal(new[] { "WG-Test" }, _pwsh.Strings("(New-XAWorkerGroup WG-Test -Description first).WorkerGroupName"));
            Assert.Equal(new[] { "second" }, _pwsh.Strings("(Set-XAWorkerGroup WG-Test -Description second -PassThru).Description"));
            Assert.Equal(new[] { "WG-Renamed" }, _pwsh.Strings("(Rename-XAWorkerGroup WG-Test -NewName WG-Renamed -PassThru).WorkerGroupName"));

            // The wildcard WG-R* finds the renamed group, and -PassThru reports what was removed.
            Assert.Equal(new[] { "WG-Renamed" }, _pwsh.Strings("(Remove-XAWorkerGroup WG-R* -PassThru).WorkerGroupName"));
            // No group starting with WG- may remain, so worker groups made by other tests must be
            // removed by then.
            Assert.Empty(_pwsh.Strings("Get-XAWorkerGroup WG-*"));
        }

        [Fact]
        public void FarmAndApplications_AreReadAndANewApplicationIsListed()
        {
            Assert.Equal(new[] { "ObrotroFarm" }, _pwsh.Strings("(Get-XAFarm).FarmName"));

            Assert.Equal(new[] { "Editor" }, _pwsh.Strings(
                "(New-XAApplication -ApplicationType ServerInstalled -DisplayName Editor -CommandLineExecutable notepad.exe -ServerNames XA-SRV01).BrowserName"));
            // The wildcard Edit* finds the new application.
            Assert.Equal(new[] { "ServerInstalled" }, _pwsh.Strings("(Get-XAApplication Edit*).ApplicationType"));
        }

        [Fact]
        public void Sessions_OfAServerAreListed()
        {
            // XA-SRV01 hosts exactly the sessions of alice and bob.
            Assert.Equal(new[] { @"OBROTRO\alice", @"OBROTRO\bob" }, _pwsh.Strings("(Get-XASession -ServerName XA-SRV01).AccountName | Sort-Object"));
        }

        [Fact]
        public void SetServerEdition_WithoutAnEditionStopsBeforeTheFarmIsTouched()
        {
            // -Edition is left out on purpose; only the written error is checked.
            _pwsh.Run("Set-XAServerEdition XA-SRV01", out var errors);

            var error = Assert.Single(errors);
            // The error id is compared without the cmdlet name that follows the comma.
            Assert.Equal("EditionMustBeEntered", error.FullyQualifiedErrorId.Split(',')[0]);
            Assert.StartsWith("You must enter a version", error.Exception.Message);
        }
    }
}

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

        private string[] Strings(string script)
        {
            var output = _pwsh.Run(script, out var errors);
            Assert.Empty(errors);
            return output.Select(o => o.BaseObject.ToString()).ToArray();
        }

        [Fact]
        public void Zones_AreListedByNameAndInTheXenAppDrive()
        {
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, Strings("(Get-XAZone).ZoneName | Sort-Object"));
            Assert.Equal(new[] { "XA-SRV03" }, Strings("(Get-XAZone Zone-B).DataCollector"));

            Assert.Contains("Zones", Strings("Get-ChildItem XenApp:/"));
            Assert.Equal(new[] { "Zone-A", "Zone-B" }, Strings("(Get-ChildItem XenApp:/Zones).ZoneName | Sort-Object"));
        }

        [Fact]
        public void Servers_AreSelectedByZoneAndByWildcard()
        {
            Assert.Equal(new[] { "XA-SRV03", System.Environment.MachineName }, Strings("(Get-XAServer -ZoneName Zone-B).ServerName"));
            Assert.Equal(new[] { "XA-SRV01", "XA-SRV02" }, Strings("(Get-XAServer XA-SRV0[12]).ServerName | Sort-Object"));
        }

        [Fact]
        public void WorkerGroups_AreCreatedChangedRenamedAndRemoved()
        {
            Assert.Equal(new[] { "WG-Test" }, Strings("(New-XAWorkerGroup WG-Test -Description first).WorkerGroupName"));
            Assert.Equal(new[] { "second" }, Strings("(Set-XAWorkerGroup WG-Test -Description second -PassThru).Description"));
            Assert.Equal(new[] { "WG-Renamed" }, Strings("(Rename-XAWorkerGroup WG-Test -NewName WG-Renamed -PassThru).WorkerGroupName"));

            Assert.Equal(new[] { "WG-Renamed" }, Strings("(Remove-XAWorkerGroup WG-R* -PassThru).WorkerGroupName"));
            Assert.Empty(Strings("Get-XAWorkerGroup WG-*"));
        }

        [Fact]
        public void FarmAndApplications_AreReadAndANewApplicationIsListed()
        {
            Assert.Equal(new[] { "ObrotroFarm" }, Strings("(Get-XAFarm).FarmName"));

            Assert.Equal(new[] { "Editor" }, Strings(
                "(New-XAApplication -ApplicationType ServerInstalled -DisplayName Editor -CommandLineExecutable notepad.exe -ServerNames XA-SRV01).BrowserName"));
            Assert.Equal(new[] { "ServerInstalled" }, Strings("(Get-XAApplication Edit*).ApplicationType"));
        }

        [Fact]
        public void Sessions_OfAServerAreListed()
        {
            Assert.Equal(new[] { @"OBROTRO\alice", @"OBROTRO\bob" }, Strings("(Get-XASession -ServerName XA-SRV01).AccountName | Sort-Object"));
        }

        [Fact]
        public void SetServerEdition_WithoutAnEditionStopsBeforeTheFarmIsTouched()
        {
            _pwsh.Run("Set-XAServerEdition XA-SRV01", out var errors);

            var error = Assert.Single(errors);
            Assert.Equal("EditionMustBeEntered", error.FullyQualifiedErrorId.Split(',')[0]);
            Assert.StartsWith("You must enter a version", error.Exception.Message);
        }
    }
}

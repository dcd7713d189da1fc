using System.Linq;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The load evaluator, load-balancing policy, streaming session and offline licence, and
    /// policy session printer cmdlets on the farm stand-in, one job group each.
    /// </summary>
    public sealed class LoadBalancingCommandsTests : IClassFixture<ModuleRunspace>
    {
        private readonly ModuleRunspace _pwsh;

        public LoadBalancingCommandsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        private string[] Strings(string script)
        {
            var output = _pwsh.Run(script, out var errors);
            Assert.Empty(errors);
            return output.Select(o => o.BaseObject.ToString()).ToArray();
        }

        private string ErrorId(string script)
        {
            _pwsh.Run(script, out var errors);
            return Assert.Single(errors).FullyQualifiedErrorId.Split(',')[0];
        }

        [Fact]
        public void LoadEvaluators_AreCopiedWithTheirRulesRenamedAssignedToAServerAndRemoved()
        {
            Assert.Equal(new[] { "Office Hours-1" }, Strings("(Copy-XALoadEvaluator 'Office Hours').LoadEvaluatorName"));
            Assert.Equal(new[] { "LE-Test" }, Strings("(Rename-XALoadEvaluator 'Office Hours-1' -NewName LE-Test -PassThru).LoadEvaluatorName"));
            Assert.Equal(new[] { "08:00-18:00", "50" }, Strings("$le = Get-XALoadEvaluator LE-Test; $le.MondaySchedule; $le.ServerUserLoad"));

            Strings("Set-XAServerLoadEvaluator LE-Test -ServerName XA-SRV02");
            Assert.Equal(new[] { "LE-Test" }, Strings("(Get-XALoadEvaluator -ServerName XA-SRV02).LoadEvaluatorName"));
            Strings("Reset-XAServerLoadEvaluator XA-SRV02");
            Assert.Equal(new[] { "Default" }, Strings("(Get-XALoadEvaluator -ServerName XA-SRV02).LoadEvaluatorName"));

            Assert.Contains("LE-Test", Strings("(Get-ChildItem XenApp:/LoadEvaluators).LoadEvaluatorName"));
            Assert.Equal(new[] { "LE-Test" }, Strings("(Remove-XALoadEvaluator LE-Test -PassThru).LoadEvaluatorName"));
            Assert.Equal("QueryLEDataByName", ErrorId("Get-XALoadEvaluator LE-Test"));
        }

        [Fact]
        public void LoadBalancingPolicies_AreCreatedReorderedConfiguredFilteredRenamedAndRemoved()
        {
            Assert.Equal(new[] { "LB-Test" }, Strings("(New-XALoadBalancingPolicy LB-Test -Description first).PolicyName"));
            Strings("Set-XALoadBalancingPolicy LB-Test -Priority 1");
            Assert.Equal(new[] { "LB-Test", "Branch Offices" }, Strings("(Get-XALoadBalancingPolicy | Sort-Object Priority | Select-Object -First 2).PolicyName"));

            Strings("Set-XALoadBalancingPolicyConfiguration LB-Test -StreamingDeliveryProtocolState Enabled -StreamingDeliveryOption ForcedStreamedDelivery");
            Strings("Set-XALoadBalancingPolicyFilter LB-Test -ClientNameEnabled $true -AllowedClientNames CLIENT*");
            Assert.Equal(new[] { "LB-Renamed" }, Strings("(Rename-XALoadBalancingPolicy LB-Test -NewName LB-Renamed -PassThru).PolicyName"));
            // A pattern names the policies it matches by their names.
            Assert.Equal(new[] { "LB-Renamed Enabled ForcedStreamedDelivery" },
                Strings("Get-XALoadBalancingPolicyConfiguration LB-Ren* | ForEach-Object { \"$($_.PolicyName) $($_.StreamingDeliveryProtocolState) $($_.StreamingDeliveryOption)\" }"));
            Assert.Equal(new[] { "CLIENT*" }, Strings("(Get-XALoadBalancingPolicyFilter LB-Renamed).AllowedClientNames"));
            Assert.Contains("LB-Renamed", Strings("(Get-ChildItem XenApp:/Policies).PolicyName"));

            Assert.Equal(new[] { "LB-Renamed" }, Strings("(Remove-XALoadBalancingPolicy LB-Ren* -PassThru).PolicyName"));
            Assert.Equal(new[] { "1" }, Strings("(Get-XALoadBalancingPolicy 'Branch Offices').Priority"));
            Assert.Equal("GetPolicyUidByName", ErrorId("Get-XALoadBalancingPolicyFilter LB-Renamed"));
        }

        [Fact]
        public void StreamingSessionsAndOfflineLicenses_AreListedByServerApplicationAndUser()
        {
            Assert.Equal(new[] { @"OBROTRO\carol" }, Strings("(Get-XAStreamingSession -ServerName XA-SRV02).UserName"));
            Assert.Equal(new[] { "XA-SRV01" }, Strings("(Get-XAStreamingSession -BrowserName Calc*).ServerName"));

            Assert.Equal(new[] { "dave", "erin" }, Strings("(Get-XAOfflineLicense).UserName | Sort-Object"));
            Assert.Equal(new[] { "21" }, Strings("(Get-XAOfflineLicense erin).LeaseDays"));
        }

        [Fact]
        public void SessionPrinters_AreAddedChangedAndRemovedInAPolicy()
        {
            Strings("New-XALoadBalancingPolicy LB-Printers");
            Assert.Equal(new[] { @"\\PRN-03\Lab" }, Strings(@"(Add-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab').PrinterName"));
            Assert.Equal("AddSessionPrinter", ErrorId(@"Add-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab'"));

            // Settings given without -ApplyCustomSettings switch it on.
            Strings(@"Set-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab' -PaperSize Legal -CopyCount 3");
            Assert.Equal(new[] { "PRN-03 Legal 3 True" },
                Strings("Get-XASessionPrinter LB-Printers | ForEach-Object { \"$($_.ServerName) $($_.PaperSize) $($_.CopyCount) $($_.ApplyCustomSettings)\" }"));
            Assert.Equal("SetSessionPrinter", ErrorId(@"Set-XASessionPrinter LB-Printers PRN-09 '\\PRN-03\Lab' -CopyCount 1"));

            Assert.Equal(new[] { @"\\PRN-03\Lab" }, Strings(@"(Remove-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab' -PassThru).PrinterName"));
            Assert.Empty(Strings("Get-XASessionPrinter LB-Printers"));
            Strings("Remove-XALoadBalancingPolicy LB-Printers");
        }
    }
}

/*
 * Exercises load evaluator, load-balancing policy, streaming session, offline licence and session
 * printer cmdlets through the runspace shared by the class's tests. The tests that write create
 * their own copies or new policies and remove them at the end, so the preset evaluators and
 * policies keep their state. The read-only tests depend on preset sessions and licences. Failures
 * are checked with ErrorId, which keeps only the part of FullyQualifiedErrorId before the first
 * comma and so drops the cmdlet name.
 */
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
        /// <summary>
        /// The shared fixture; state written by one test is seen by the later ones.
        /// </summary>
        private readonly ModuleRunspace _pwsh;

        /// <summary>
        /// xUnit injects the same fixture into every test of the class.
        /// </summary>
        public LoadBalancingCommandsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
        }

        [Fact]
        public void LoadEvaluators_AreCopiedWithTheirRulesRenamedAssignedToAServerAndRemoved()
        {
            // A copy is named after its source with a -1 suffix.
            Assert.Equal(new[] { "Office Hours-1" }, _pwsh.Strings("(Copy-XALoadEvaluator 'Office Hours').LoadEvaluatorName"));
            Assert.Equal(new[] { "LE-Test" }, _pwsh.Strings("(Rename-XALoadEvaluator 'Office Hours-1' -NewName LE-Test -PassThru).LoadEvaluatorName"));
            // The schedule and user-load rules of Office Hours come along with the copy and
            // survive the rename.
            Assert.Equal(new[] { "08:00-18:00", "50" }, _pwsh.Strings("$le = Get-XALoadEvaluator LE-Test; $le.MondaySchedule; $le.ServerUserLoad"));

            // Assigns the copied evaluator to XA-SRV02.
            _pwsh.Strings("Set-XAServerLoadEvaluator LE-Test -ServerName XA-SRV02");
            Assert.Equal(new[] { "LE-Test" }, _pwsh.Strings("(Get-XALoadEvaluator -ServerName XA-SRV02).LoadEvaluatorName"));
            // Resetting puts the server back on the evaluator named Default.
            _pwsh.Strings("Reset-XAServerLoadEvaluator XA-SRV02");
            Assert.Equal(new[] { "Default" }, _pwsh.Strings("(Get-XALoadEvaluator -ServerName XA-SRV02).LoadEvaluatorName"));

            Assert.Contains("LE-Test", _pwsh.Strings("(Get-ChildItem XenApp:/LoadEvaluators).LoadEvaluatorName"));
            Assert.Equal(new[] { "LE-Test" }, _pwsh.Strings("(Remove-XALoadEvaluator LE-Test -PassThru).LoadEvaluatorName"));
            // Once the evaluator is removed, a lookup by name fails with this id.
            Assert.Equal("QueryLEDataByName", _pwsh.ErrorId("Get-XALoadEvaluator LE-Test"));
        }

        [Fact]
        public void LoadBalancingPolicies_AreCreatedReorderedConfiguredFilteredRenamedAndRemoved()
        {
            Assert.Equal(new[] { "LB-Test" }, _pwsh.Strings("(New-XALoadBalancingPolicy LB-Test -Description first).PolicyName"));
            // Priority 1 puts the new policy first and pushes Branch Offices to second.
            _pwsh.Strings("Set-XALoadBalancingPolicy LB-Test -Priority 1");
            Assert.Equal(new[] { "LB-Test", "Branch Offices" }, _pwsh.Strings("(Get-XALoadBalancingPolicy | Sort-Object Priority | Select-Object -First 2).PolicyName"));

            // The configuration and filter set here are read back after the rename below, which
            // shows they follow the policy.
            _pwsh.Strings("Set-XALoadBalancingPolicyConfiguration LB-Test -StreamingDeliveryProtocolState Enabled -StreamingDeliveryOption ForcedStreamedDelivery");
            _pwsh.Strings("Set-XALoadBalancingPolicyFilter LB-Test -ClientNameEnabled $true -AllowedClientNames CLIENT*");
            Assert.Equal(new[] { "LB-Renamed" }, _pwsh.Strings("(Rename-XALoadBalancingPolicy LB-Test -NewName LB-Renamed -PassThru).PolicyName"));
            // A pattern names the policies it matches by their names.
            Assert.Equal(new[] { "LB-Renamed Enabled ForcedStreamedDelivery" },
                _pwsh.Strings("Get-XALoadBalancingPolicyConfiguration LB-Ren* | ForEach-Object { \"$($_.PolicyName) $($_.StreamingDeliveryProtocolState) $($_.StreamingDeliveryOption)\" }"));
            Assert.Equal(new[] { "CLIENT*" }, _pwsh.Strings("(Get-XALoadBalancingPolicyFilter LB-Renamed).AllowedClientNames"));
            Assert.Contains("LB-Renamed", _pwsh.Strings("(Get-ChildItem XenApp:/Policies).PolicyName"));

            // Removal also accepts a wildcard and returns what it removed.
            Assert.Equal(new[] { "LB-Renamed" }, _pwsh.Strings("(Remove-XALoadBalancingPolicy LB-Ren* -PassThru).PolicyName"));
            // After removal Branch Offices is back at priority 1, so priorities close up when a
            // policy is removed.
            Assert.Equal(new[] { "1" }, _pwsh.Strings("(Get-XALoadBalancingPolicy 'Branch Offices').Priority"));
            // Looking up the filter of a removed policy fails at the step that resolves the policy
            // name.
            Assert.Equal("GetPolicyUidByName", _pwsh.ErrorId("Get-XALoadBalancingPolicyFilter LB-Renamed"));
        }

        [Fact]
        public void StreamingSessionsAndOfflineLicenses_AreListedByServerApplicationAndUser()
        {
            // Only the preset session on XA-SRV02 is returned.
            Assert.Equal(new[] { @"OBROTRO\carol" }, _pwsh.Strings("(Get-XAStreamingSession -ServerName XA-SRV02).UserName"));
            // Filtering by application browser name with a wildcard finds the server that streams
            // it.
            Assert.Equal(new[] { "XA-SRV01" }, _pwsh.Strings("(Get-XAStreamingSession -BrowserName Calc*).ServerName"));

            // Sort-Object fixes the order of the preset licence users.
            Assert.Equal(new[] { "dave", "erin" }, _pwsh.Strings("(Get-XAOfflineLicense).UserName | Sort-Object"));
            Assert.Equal(new[] { "21" }, _pwsh.Strings("(Get-XAOfflineLicense erin).LeaseDays"));
        }

        [Fact]
        public void SessionPrinters_AreAddedChangedAndRemovedInAPolicy()
        {
            // A fresh policy, so the printer list starts out empty.
            _pwsh.Strings("New-XALoadBalancingPolicy LB-Printers");
            // The printer is given as a server name plus a UNC path, and Add returns the added
            // printer.
            Assert.Equal(new[] { @"\\PRN-03\Lab" }, _pwsh.Strings(@"(Add-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab').PrinterName"));
            // Adding the same printer a second time fails with this id.
            Assert.Equal("AddSessionPrinter", _pwsh.ErrorId(@"Add-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab'"));

            // Settings given without -ApplyCustomSettings switch it on.
            _pwsh.Strings(@"Set-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab' -PaperSize Legal -CopyCount 3");
            // The interpolated string joins the four fields, so one line per printer is compared.
            Assert.Equal(new[] { "PRN-03 Legal 3 True" },
                _pwsh.Strings("Get-XASessionPrinter LB-Printers | ForEach-Object { \"$($_.ServerName) $($_.PaperSize) $($_.CopyCount) $($_.ApplyCustomSettings)\" }"));
            // Changing a printer under a server not in the policy's list fails.
            Assert.Equal("SetSessionPrinter", _pwsh.ErrorId(@"Set-XASessionPrinter LB-Printers PRN-09 '\\PRN-03\Lab' -CopyCount 1"));

            // The server and path that were used to add the printer also remove it.
            Assert.Equal(new[] { @"\\PRN-03\Lab" }, _pwsh.Strings(@"(Remove-XASessionPrinter LB-Printers PRN-03 '\\PRN-03\Lab' -PassThru).PrinterName"));
            Assert.Empty(_pwsh.Strings("Get-XASessionPrinter LB-Printers"));
            // Deletes the policy so it does not linger in later listings.
            _pwsh.Strings("Remove-XALoadBalancingPolicy LB-Printers");
        }
    }
}

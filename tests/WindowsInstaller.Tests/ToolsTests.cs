/*
 * Unit tests for installer helpers. They cover version comparison in its three modes and the
 * filter that keeps components not rolled back, judged from install log file names. That filter
 * runs with the privileged command client replaced by FakeClient. They also cover the lookup of
 * product codes stored under an upgrade code, in the registry store that TestEnvironment redirects
 * to a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.WindowsInstaller.Logs;
using Obrotro.CloudServices.WindowsInstaller.Registry;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using Xunit;

namespace WindowsInstaller.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void VersionComparison_MajorMinorBuild_IgnoresTheRevision()
        {
            Assert.True(VersionComparison.Compare("7.1.2.9", "7.1.2.0", VersionComparisonMode.MajorMinorBuild, (a, b) => a == b));
            Assert.False(VersionComparison.Compare("7.1.2.9", "7.1.2.0", VersionComparisonMode.Full, (a, b) => a == b));
        }

        [Fact]
        public void VersionComparison_ExactBuildMatch_RefusesAGreaterBuildThatTheCompareAllows()
        {
            Assert.False(VersionComparison.Compare("7.1.3.0", "7.1.2.0", VersionComparisonMode.ExactBuildMatch, (a, b) => a >= b));
            Assert.True(VersionComparison.Compare("7.1.2.5", "7.1.2.0", VersionComparisonMode.ExactBuildMatch, (a, b) => a >= b));
        }

        [Fact]
        public void VersionComparison_MajorMinorBuild_TakesATwoPartVersion()
        {
            // A version with only major and minor parts is still parsed and handed to the
            // delegate, here with less-than against 7.1.2.
            Assert.True(VersionComparison.Compare("7.1", "7.1.2.0", VersionComparisonMode.MajorMinorBuild, (a, b) => a < b));
        }

        [Fact]
        public void VersionComparison_UnreadableVersion_IsFalse()
        {
            // A parse failure gives false even though this delegate returns true for anything.
            Assert.False(VersionComparison.Compare("not a version", "7.1.2.0", VersionComparisonMode.Full, (a, b) => true));
        }

        [Fact]
        public void GetNonRollbackProcess_DropsComponentsThatWereRolledBack()
        {
            var fake = FakeClient<IPrivilegedCmdClient>.Create();
            // Names follow Connector_timestamp_index_component.log. Logger has a matching
            // _rollback log and is dropped, and setup.txt lacks the shape, so the test expects
            // only Agent.
            fake.Answers["GetLatestInstallLogFiles"] = args => (IList<FileInfo>)new List<FileInfo>
            {
                new FileInfo("Connector_20240501101500_0_Agent.log"),
                new FileInfo("Connector_20240501101500_1_Logger.log"),
                new FileInfo("Connector_20240501101500_1_Logger_rollback.log"),
                new FileInfo("setup.txt")
            };
            var manager = new LoggingManager(new TestLogContext(), fake.Client, new TestSettings());

            Assert.Equal(new[] { "Agent" }, manager.GetNonRollbackProcess(new DateTime(2024, 5, 1)));
        }

        [Fact]
        public void GetNonRollbackProcess_PrivilegedCallFails_IsNull()
        {
            var fake = FakeClient<IPrivilegedCmdClient>.Create();
            // The answer throws as a closed pipe would; the manager is expected to catch it,
            // return null and log the method name with the exception message.
            fake.Answers["GetLatestInstallLogFiles"] = args => throw new TimeoutException("pipe closed");
            var log = new TestLogContext();

            Assert.Null(new LoggingManager(log, fake.Client, new TestSettings()).GetNonRollbackProcess(DateTime.Now));
            Assert.Contains("GetLatestInstallLogFiles failed: pipe closed", log.Lines);
        }

        [Fact]
        public void GetProductCodes_ReadsTheProductsRegisteredUnderTheUpgradeCode()
        {
            // Windows Installer keeps both codes packed: {12345678-ABCD-EF01-2345-6789ABCDEF01} and
            // {0F8FAD5B-D9CB-469F-A165-70867728950E}.
            var registry = new RegistryWrap();
            // Writes through the redirected registry store: one value name with empty data under
            // the upgrade-code key, which is how a registered product is found.
            using (var localMachine = registry.LocalMachine)
            using (var key = localMachine.CreateSubKey(@"SOFTWARE\Classes\Installer\UpgradeCodes\87654321DCBA10FE32547698BADCFE10"))
            {
                key.SetValue("B5DAF8F0BC9DF9641A560768778259E0", string.Empty);
            }

            var productCodes = new ProductCodeHelper(registry).GetProductCodes(new Guid("{12345678-ABCD-EF01-2345-6789ABCDEF01}"));

            Assert.Equal(new[] { new Guid("{0F8FAD5B-D9CB-469F-A165-70867728950E}") }, productCodes);
            // An upgrade code with no key gives an empty result rather than null or an exception.
            Assert.Empty(new ProductCodeHelper(registry).GetProductCodes(Guid.NewGuid()));
        }
    }
}

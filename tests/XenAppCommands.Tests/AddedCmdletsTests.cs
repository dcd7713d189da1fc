/*
 * Checks that the added cmdlets reject bad parameters with specific error ids and messages. Also
 * checks that profile files are read both by the common module's cmdlet and by this module's
 * cmdlet. The class uses the shared ModuleRunspace. Each test instance also gets its own temporary
 * folder, because xUnit builds a new instance and calls Dispose for every test.
 */
using System;
using System.IO;
using System.Linq;
using Obrotro.Common.Commands.Data;
using Xunit;

namespace XenAppCommands.Tests
{
    /// <summary>
    /// The checks that the cmdlets added for the SDK make before they reach the farm, and the
    /// profile reads of both modules.
    /// </summary>
    public sealed class AddedCmdletsTests : IClassFixture<ModuleRunspace>, IDisposable
    {
        private readonly ModuleRunspace _pwsh;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "xa-added-" + Guid.NewGuid().ToString("N"));

        public AddedCmdletsTests(ModuleRunspace pwsh)
        {
            _pwsh = pwsh;
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void AddedCmdlets_RefuseBadParametersBeforeTheFarmIsTouched()
        {
            // The six commands run in one script and each fails on its own, so errors hold one
            // record per command in script order.
            _pwsh.Run(
                "New-XALoadEvaluator LE-Bad -CpuUtilization 90,10\n" +
                "New-XALoadEvaluator LE-Bad -MemoryUsage 10,190\n" +
                "New-XALoadEvaluator LE-Bad -ApplicationUserLoad 5\n" +
                "Set-XALoadEvaluator LE-Bad -CpuUtilizationEnabled:$false -ServerUserLoad 70000\n" +
                "Set-XAServerZone XA-SRV01\n" +
                "Add-XAAdministratorPrivilege FarmAdmin",
                out var errors);

            // Only the part of FullyQualifiedErrorId before the first comma is compared, dropping
            // the command name PowerShell appends after it.
            Assert.Equal(new[]
            {
                "InvalidRangeOrderForRule", "InvalidRangeForRule", "InvalidSettingForAppUserLoad", "InvalidRangeForRule",
                "TargetZoneOrElectionPreferenceMustBeSpecified", "Privileges",
            }, errors.Select(e => e.FullyQualifiedErrorId.Split(',')[0]));
            // 90,10 puts the second value below the first; 10,190 puts 190 outside 0 to 100.
            Assert.Equal("The second CpuUtilization value must be greater than or equal to the first", errors[0].Exception.Message);
            Assert.Equal("MemoryUsage value must be within 0 to 100(inclusive) range.", errors[1].Exception.Message);
        }

        [Fact]
        public void ProfileApplications_AreReadWithoutADefaultIconAndABadPathIsReported()
        {
            var folder = Path.Combine(_dir, "Tools");
            Directory.CreateDirectory(folder);
            var profile = Path.Combine(folder, "Tools.profile");
            // An empty icons.bin sits beside the profile, so applications are read with no icon
            // data, and NoIcon ends up with no DefaultIcon formats.
            File.WriteAllBytes(Path.Combine(folder, "icons.bin"), new byte[0]);
            File.WriteAllText(profile,
                "<Profile><Apps><App><Name>NoIcon</Name></App><App><Name>Editor</Name><FTAs><FTA><Name>Text</Name>" +
                "<Extensions><Extension>.txt</Extension></Extensions></FTA></FTAs></App></Apps></Profile>");
            // The common module is loaded from the test output folder to get
            // Get-CtxProfileApplication.
            var commonModule = Path.Combine(AppContext.BaseDirectory, "Obrotro.Common.Commands.dll");

            // The same profile given twice yields its two applications twice, in file order.
            var apps = _pwsh.Run($"Import-Module '{commonModule}'; Get-CtxProfileApplication '{profile}', '{profile}'", out var errors);

            Assert.Empty(errors);
            var read = apps.Select(a => (CtxProfileApplication)a.BaseObject).ToArray();
            Assert.Equal(new[] { "NoIcon", "Editor", "NoIcon", "Editor" }, read.Select(a => a.ProgramName));
            Assert.Empty(read[0].DefaultIcon.IconFormats);
            Assert.Equal(new[] { ".txt" }, Assert.Single(read[1].FileTypes).Extensions);

            // A relative path is refused, with an error that names it.
            _pwsh.Run("Get-XAProfileApplication relative.profile", out errors);
            Assert.Contains("Invalid profile path 'relative.profile'", Assert.Single(errors).Exception.Message);
        }
    }
}

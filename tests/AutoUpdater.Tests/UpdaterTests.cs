/*
 * Runs the updater program end to end as a child process on a fresh AgentMachine per test. It
 * checks the outcome through the lines the bundle scripts append, the AutoUpdater event log, the
 * scheduled tasks and the retry counters in the registry. The cases covered are a clean upgrade, a
 * failing install followed by rollback, logger scheduling, an unsigned bundle, and giving up after
 * too many rollbacks.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace AutoUpdater.Tests
{
    /// <summary>
    /// The updater, "Obrotro.CloudServices.AutoUpdater.Updater &lt;installer&gt; &lt;backup&gt; &lt;log queue connection&gt;
    /// &lt;queue&gt; [disableVersionCompare] [transactionId]", on a machine with the connector bundle installed.
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// A bundle script records "&lt;name&gt; $*", so an install of the bundle named "new" is
        /// recorded as "new" + this suffix. That is why the suffix starts with a space.
        /// </summary>
        private const string Install = " /q /Reconfigure:false /DisableComponentsUninstall:true /NewUpgrade:true";
        /// <summary>
        /// The expected record of the installed bundle, the one named "installed", run as the
        /// uninstaller.
        /// </summary>
        private const string Uninstall = "installed /uninstall /q /Reconfigure:false /DisableComponentsUninstall:true /NewUpgrade:true";

        [Fact]
        public void Upgrade_UninstallsTheOldBundle_InstallsTheNewOne_AndUnschedulesItself()
        {
            using var agent = new AgentMachine();

            agent.RunUpdater(agent.Installer("new", 0), agent.Installer("backup", 0));

            // Exactly two runs, in this order: the uninstall of the installed bundle first, then
            // the new bundle.
            Assert.Equal(new[] { Uninstall, "new" + Install }, agent.InstallerRuns);
            Assert.Contains("Up to date and all services running. Scheduling LogUploader and Unscheduling autoUpdater.", TestMachine.EventLogMessages("AutoUpdater"));
            Assert.False(AgentMachine.Task("AutoUpdateTask").Enabled);
            // After one successful run the counter stands at 1.
            Assert.Equal(1, AgentMachine.RetryCount("AutoUpdaterRetryCount"));
        }

        [Fact]
        public void FailedInstall_CountsTheRun_AndTheNextRunRollsBackToTheBackup()
        {
            using var agent = new AgentMachine();
            // A limit of 2 lets the first run end with the counter at the limit, so the second run
            // rolls back.
            TestMachine.SetMachineValue(TestMachine.AgentAdministration, "AutoUpdaterRetryLimit", 2, RegistryValueKind.DWord);
            var failing = agent.Installer("new", 1603);
            var backup = agent.Installer("backup", 0);

            agent.RunUpdater(failing, backup);

            // Three rounds of uninstall and install, each install tried ten times; the backup is not touched yet.
            Assert.Equal(30, agent.InstallerRuns.Count(r => r == "new" + Install));
            Assert.DoesNotContain(agent.InstallerRuns, r => r.StartsWith("backup"));
            Assert.Equal(2, AgentMachine.RetryCount("AutoUpdaterRetryCount"));
            Assert.True(AgentMachine.Task("AutoUpdateTask").Enabled);

            agent.RunUpdater(failing, backup);

            // The first run left 30 installs plus 3 uninstalls, one per round, which makes 33
            // lines. Skipping 33 leaves only the second run: one uninstall, then the backup.
            Assert.Equal(new[] { Uninstall, "backup" + Install }, agent.InstallerRuns.Skip(33));
            Assert.Contains("Reverted back to old Bootstrapper and all services running. Scheduling LogUploader and Unscheduling autoUpdater.", TestMachine.EventLogMessages("AutoUpdater"));
            Assert.False(AgentMachine.Task("AutoUpdateTask").Enabled);
            // A successful rollback resets the updater counter to 1 and counts the rollback as 1.
            Assert.Equal(1, AgentMachine.RetryCount("AutoUpdaterRetryCount"));
            Assert.Equal(1, AgentMachine.RetryCount("RollbackRetryCount"));
        }

        [Fact]
        public void LogUploaderTask_IsScheduledNextToTheUpdater_WithTheQueueAndTransaction()
        {
            using var machine = new AgentMachine();

            // No installer: the update itself stops at once, the uploader is scheduled before it.
            machine.Machine.Run("Obrotro.CloudServices.AutoUpdater.Updater", "", "", TestMachine.ConnectionString, TestMachine.QueueName, "true", "tx-schedule");

            var task = AgentMachine.Task("AutoUpdateLoggerTask");
            Assert.True(task.Enabled);
            Assert.Equal(Path.Combine(machine.LoggerFolder, "Obrotro.CloudServices.AutoUpdater.Logger.exe"), task.Action.Path);
            // The logger task's arguments are the connection string, the queue and the transaction
            // id, joined by single spaces.
            Assert.Equal(TestMachine.ConnectionString + " " + TestMachine.QueueName + " tx-schedule", task.Action.Arguments);
        }

        [Fact]
        public void UnsignedInstaller_IsNeverRun()
        {
            using var agent = new AgentMachine();

            // With signed: false the script carries no certificate block.
            agent.RunUpdater(agent.Installer("new", 0, signed: false), agent.Installer("backup", 0));

            // The backup may run, but the new bundle never does.
            Assert.DoesNotContain(agent.InstallerRuns, r => r.StartsWith("new"));
            Assert.Equal(2, AgentMachine.RetryCount("AutoUpdaterRetryCount"));
            // The task stays enabled, so another attempt is left scheduled.
            Assert.True(AgentMachine.Task("AutoUpdateTask").Enabled);
        }

        [Fact]
        public void AfterTooManyFailedRollbacks_TheUpdaterGivesUp_WithoutInstalling()
        {
            using var agent = new AgentMachine();
            // The updater counter is already at its limit of 2, and the rollback counter is preset
            // to 3.
            TestMachine.SetMachineValue(TestMachine.AgentAdministration, "AutoUpdaterRetryLimit", 2, RegistryValueKind.DWord);
            TestMachine.SetMachineValue(TestMachine.AgentAdministration, "AutoUpdaterRetryCount", 2, RegistryValueKind.DWord);
            TestMachine.SetMachineValue(TestMachine.AgentAdministration, "RollbackRetryCount", 3, RegistryValueKind.DWord);

            agent.RunUpdater(agent.Installer("new", 0), agent.Installer("backup", 0));

            // Nothing is installed or uninstalled. The update task is disabled, yet the logger
            // task is still created.
            Assert.Empty(agent.InstallerRuns);
            Assert.False(AgentMachine.Task("AutoUpdateTask").Enabled);
            Assert.NotNull(AgentMachine.Task("AutoUpdateLoggerTask"));
        }
    }
}

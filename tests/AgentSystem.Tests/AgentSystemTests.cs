/*
 * Drives one running agent-system process, started once for the collection by the
 * AgentSystemProcess fixture, through the agent's bootstrap, secret, registry, recovery-command
 * and privileged-command clients. Each test first builds its state under TestEnvironment.Root:
 * machine registry values, JSON files under the windows folder, counter logs, or copies of
 * /bin/sleep under chosen names. It then calls a client and checks both the returned value and the
 * effect on the registry, files or processes. All tests share that process, its registry and its
 * folders, so the collection runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Xunit;

namespace AgentSystem.Tests
{
    /// <summary>The agent system's endpoints, called through the agent's own clients from this process.</summary>
    [Collection(AgentSystemCollection.Name)]
    public class AgentSystemTests
    {
        /// <summary>
        /// This machine key holds the encrypted signing key and the restart counters, which the
        /// signing-key and restart tests read or seed.
        /// </summary>
        private const string AgentFoundationKey = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation";

        /// <summary>
        /// All clients in a test share this context. No test here asserts on its lines.
        /// </summary>
        private readonly TestLogContext _log = new TestLogContext();

        [Fact]
        public void SigningKey_IsSetOnceEncryptedAndReadBack_SecondSetRefused()
        {
            using (var bootstrap = new BootstrapClient(_log))
            {
                bootstrap.SetSigningKey("signing-key-1");

                // A second value is refused, and the secret read below still returns the first, so
                // the first key set stays.
                var fault = Assert.Throws<FaultException<BootstrapProviderFault>>(() => bootstrap.SetSigningKey("signing-key-2"));
                Assert.Equal("Signing Key already exists.", fault.Detail.Message);
            }

            using (var secret = new SecretClient(_log))
            {
                Assert.Equal("signing-key-1", secret.GetSigningKey());
            }

            using (var key = Registry.LocalMachine.OpenSubKey(AgentFoundationKey))
            {
                var stored = (string)key.GetValue("EncryptedAuthenticationPrivateKey");
                Assert.False(string.IsNullOrEmpty(stored));
                // The stored value must not be empty and must not contain the plaintext as a
                // substring. Nothing more about its format is checked.
                Assert.DoesNotContain("signing-key-1", stored);
            }
        }

        [Fact]
        public void Registry_CreatesSetsAndDeletes()
        {
            using (var client = new RegistryClient(_log))
            {
                Assert.Equal(RegistryStatus.Changed, client.CreateRegistryKey(@"HKLM:SOFTWARE:AgentSystemTests").Status);
                Assert.Equal(RegistryStatus.Changed, client.SetRegistryKeyValue(@"HKLM:SOFTWARE:AgentSystemTests", "Mode", RegistryValueType.String, "on").Status);
                // Writing the same value again reports NotChanged, so the status tells whether the
                // registry actually changed.
                Assert.Equal(RegistryStatus.NotChanged, client.SetRegistryKeyValue(@"HKLM:SOFTWARE:AgentSystemTests", "Mode", RegistryValueType.String, "on").Status);

                // The client path "HKLM:SOFTWARE:AgentSystemTests" is checked here as
                // LocalMachine\SOFTWARE\AgentSystemTests, read straight from the registry.
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AgentSystemTests"))
                {
                    Assert.Equal("on", key.GetValue("Mode"));
                }

                Assert.Equal(RegistryStatus.Changed, client.DeleteRegistryValue(@"HKLM:SOFTWARE:AgentSystemTests", "Mode").Status);
                Assert.Equal(RegistryStatus.Changed, client.DeleteRegistryKey(@"HKLM:SOFTWARE:AgentSystemTests").Status);
                // After the value and then the key are deleted, OpenSubKey returns null.
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AgentSystemTests"));
            }
        }

        [Fact]
        public async Task RecoveryCmd_RecreatesEndpoint_ThatAnswersAgain()
        {
            using (var recovery = new RecoveryCmdClient(_log))
            {
                var result = await recovery.RecreateServiceHost("registry");

                Assert.True(result.Status, result.Message);
                // The short name "registry" maps to the service path "AgentSystem/Registry", and
                // an unknown name gives Status false rather than a fault.
                Assert.Equal("AgentSystem/Registry", result.ServicePath);
                Assert.False((await recovery.RecreateServiceHost("unknown")).Status);
            }

            using (var client = new RegistryClient(_log))
            {
                // The test checks only that the recreated registry endpoint answers without Error,
                // not whether the key was new.
                Assert.NotEqual(RegistryStatus.Error, client.CreateRegistryKey(@"HKLM:SOFTWARE:AgentSystemTests2").Status);
            }
        }

        [Fact]
        public void RestartCommand_TenthRestartOfTheDayRuns_EleventhIsRefused()
        {
            // A last reboot time of now, stored with DateTime.ToBinary as a QWord, keeps the
            // seeded count of 9 within today.
            TestEnvironment.SetMachineValue(AgentFoundationKey, "LastRebootTime", DateTime.Now.ToBinary(), RegistryValueKind.QWord);
            TestEnvironment.SetMachineValue(AgentFoundationKey, "RebootNumber", 9, RegistryValueKind.DWord);

            using (var recovery = new RecoveryCmdClient(_log))
            {
                // The tenth restart is let through to shutdown.exe, whose stand-in records it.
                Assert.Equal(0, recovery.RestartCommand("maintenance", 60));
                // With the count now at 10, the next restart through the same client is refused
                // with -1.
                Assert.Equal(-1, recovery.RestartCommand("maintenance", 60));
            }

            using (var client = new PrivilegedCmdClient(_log))
            {
                // The privileged-command client is refused too, so both clients go through the
                // same daily count.
                Assert.Equal(-1, client.RestartCommand("maintenance", 60));
            }

            using (var key = Registry.LocalMachine.OpenSubKey(AgentFoundationKey))
            {
                // The count stays at 10 after the two refusals, so a refused restart does not add
                // to it.
                Assert.Equal(10, key.GetValue("RebootNumber"));
            }

            // Exactly one line in shutdown.log means only the tenth restart reached the shutdown
            // program. The test then checks the arguments it was given.
            var restart = Assert.Single(File.ReadAllLines(Path.Combine(TestEnvironment.Root, "windows", "programs", "shutdown.log")));
            Assert.EndsWith("action=restart delay=60 force=yes reason=P:4:2 comment=maintenance", restart);
        }

        [Fact]
        public void UninstallMsi_EndsMmcThenCallsMsiExec()
        {
            // A sleeping process named mmc must be ended by the uninstall: WaitForExit below
            // passes only if it exits within 5 seconds of the call.
            var mmc = StartCopyOfSleep("mmc");
            var logs = Path.Combine(TestEnvironment.Root, "install-logs");

            using (var client = new PrivilegedCmdClient(_log))
            {
                Assert.Equal(0, client.UninstallMsi(Guid.Parse("11111111-2222-3333-4444-555555555555"), "Agent Bundle"));
            }

            Assert.True(mmc.WaitForExit(5000));
            var call = Assert.Single(File.ReadAllLines(Path.Combine(TestEnvironment.Root, "windows", "programs", "msiexec.log")));
            // The log file goes to the install-logs folder that the fixture sets as
            // InstallLogsFileLocation. Its name is the product name with the space turned into an
            // underscore, after fourteen digits.
            Assert.Matches(@" /x \{11111111-2222-3333-4444-555555555555\} /qn /L\*V " + System.Text.RegularExpressions.Regex.Escape(logs) + @"/GALNOZOConnectorProvider_\d{14}_Agent_Bundle\.log$", call);
        }

        /// <summary>
        /// The installer is a text file, so it carries no signature.
        /// </summary>
        [Fact]
        public void Install_UnsignedOrRelativeInstaller_IsRefused()
        {
            var installer = Path.Combine(TestEnvironment.Folder("installers"), "setup.exe");
            File.WriteAllText(installer, "not signed");

            using (var client = new PrivilegedCmdClient(_log))
            {
                Assert.Equal(1603, client.RunInstallCommand(installer));
                // The .msi path is never created, and each of the four calls, relative path
                // included, must return 1603.
                Assert.Equal(1603, client.InstallMsi(Path.ChangeExtension(installer, ".msi"), "Product"));
                Assert.Equal(1603, client.RunInstallCommand("setup.exe"));
                Assert.Equal(1603, client.InPlaceUpgrade(installer));
            }
        }

        [Fact]
        public void PrivilegedCmd_StopsServiceAndKillsProcesses()
        {
            var service = StartCopyOfSleep("agsys-service");
            // Named for this run alone, as killing goes by process name across the machine.
            var strayName = "agsys-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var stray = StartCopyOfSleep(strayName);
            var services = Path.Combine(TestEnvironment.Folder(Path.Combine("windows", "services")));
            File.WriteAllText(Path.Combine(services, "services.json"),
                "[ { \"ServiceName\": \"AgsysTestService\", \"Command\": \"/bin/true\" } ]");
            // services.json registers AgsysTestService, and the .pid file ties that name to the
            // sleeping process, which is how the call below finds what to stop.
            File.WriteAllText(Path.Combine(services, "AgsysTestService.pid"), service.Id.ToString());

            using (var client = new PrivilegedCmdClient(_log))
            {
                var model = new ServiceModel { ServiceName = "AgsysTestService", ServiceStatus = ServiceStatusType.Stopped, Startuptype = ServiceStartupType.Manual };
                Assert.True(client.UpdateServiceCommand(model, ServiceStatusType.Running, ServiceStartupType.Automatic, TimeSpan.FromSeconds(10)));
                // The service process exits within 5 seconds, though sleep 60 would otherwise run
                // for a minute.
                Assert.True(service.WaitForExit(5000));
                // The new start mode is kept where the watchdog's GetService reads it (3: manual).
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\agsystestservice"))
                {
                    Assert.Equal(3, key.GetValue("Start"));
                }

                // Killing goes by process name, and a copy of sleep runs under its file name, so
                // the unique name picks only this process.
                Assert.True(client.KillProcesses(new List<string> { strayName }));
                Assert.True(stray.WaitForExit(5000));

                // With no update or install activity set up, the result is None.
                Assert.Equal(InstallingSomethingResult.None, client.IsWindowsUpdateRunningOrInstallingSomething());
            }
        }

        [Fact]
        public void PrivilegedCmd_ReadsUpdatesInventoryAndRebootState()
        {
            var wua = TestEnvironment.Folder(Path.Combine("windows", "wua"));
            File.WriteAllText(Path.Combine(wua, "updates.json"),
                "[ { \"UpdateID\": \"u1\", \"Title\": \"Security update\", \"Categories\": [\"Security Updates\"], \"KBArticleIDs\": [\"5001\"], \"IsInstalled\": false, \"RebootRequired\": true }," +
                "  { \"UpdateID\": \"u2\", \"Title\": \"Installed update\", \"IsInstalled\": true } ]");
            File.WriteAllText(Path.Combine(wua, "history.json"),
                "[ { \"UpdateID\": \"u2\", \"Title\": \"Installed update\", \"Operation\": 1, \"ResultCode\": 2, \"Date\": \"2026-01-02T03:04:05Z\" } ]");
            TestEnvironment.SetMachineValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11111111-2222-3333-4444-555555555555}", "DisplayName", "Agent Bundle", RegistryValueKind.String);
            TestEnvironment.SetMachineValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11111111-2222-3333-4444-555555555555}", "DisplayVersion", "1.2.3", RegistryValueKind.String);
            TestEnvironment.SetMachineValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11111111-2222-3333-4444-555555555555}", "BundleUpgradeCode", new[] { "{66666666-7777-8888-9999-000000000000}" }, RegistryValueKind.MultiString);

            using (var client = new PrivilegedCmdClient(_log))
            {
                // Only u1 matches "IsInstalled=0 and IsHidden=0". Its one-element Categories and
                // KBArticleIDs arrays come back as the plain strings "Security Updates" and
                // "5001".
                var update = Assert.Single(client.GetWindowsUpdates("IsInstalled=0 and IsHidden=0"));
                Assert.Equal(("u1", "Security Updates", "5001", true), (update.Id, update.Categories, update.KBArticleIDs, update.RebootRequired));

                var history = Assert.Single(client.GetWindowsUpdatesHistory());
                // History ResultCode 2 maps to OperationResultCode.Succeeded.
                Assert.Equal(("u2", Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates.OperationResultCode.Succeeded), (history.Id, history.Status));

                // The BundleUpgradeCode value puts the product in the bundle list with that
                // upgrade code and keeps it out of the MSI list.
                var product = Assert.Single(client.GetMsiProducts(InstallerType.Bundle), p => p.ProductName == "Agent Bundle");
                Assert.Equal(Guid.Parse("66666666-7777-8888-9999-000000000000"), product.UpgradeCode);
                Assert.DoesNotContain(client.GetMsiProducts(InstallerType.Msi), p => p.ProductName == "Agent Bundle");

                // The reboot state follows whether the file at OBROTRO_REBOOT_REQUIRED_FILE
                // exists. Before the empty file is written the answer is false, and after it,
                // true.
                Assert.False(client.IsSystemRebootRequired());
                File.WriteAllText(Path.Combine(TestEnvironment.Root, "reboot-required"), string.Empty);
                Assert.True(client.IsSystemRebootRequired());
            }
        }

        [Fact]
        public void PrivilegedCmd_RunsRegistryEventLogAndFileCommands()
        {
            var source = Path.Combine(TestEnvironment.Folder("files"), "a.txt");
            File.WriteAllText(source, "content");
            // The copies folder does not exist yet, so the copy succeeding shows the command
            // creates the destination folder.
            var copy = Path.Combine(TestEnvironment.Root, "files", "copies", "b.txt");

            using (var client = new PrivilegedCmdClient(_log))
            {
                // For MultiString the Value is a JSON array, so "[\"a\",\"b\"]" is stored as the
                // string array { "a", "b" }.
                var set = client.ExecuteRegistryCommand(new RegistryCommand { Operation = RegistryOperation.SetValue, RegistryHive = "LocalMachine", Key = @"SOFTWARE\AgentSystemCommands", Name = "Lines", ValueKind = "MultiString", Value = "[\"a\",\"b\"]" });
                Assert.Equal(RegistryOperationResult.Success, set.OperationResult);
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\AgentSystemCommands"))
                {
                    Assert.Equal(new[] { "a", "b" }, key.GetValue("Lines"));
                }

                Assert.Equal(FileSystemOperationResult.Success, client.ExecuteFileSystemCommand(new FileSystemCommand { Operation = FileSystemOperation.FileCopy, SourceFileName = source, DestFileName = copy }).OperationResult);
                Assert.Equal("content", File.ReadAllText(copy));
                // The test expects Error for this delete, with copy as the only file named.
                Assert.Equal(FileSystemOperationResult.Error, client.ExecuteFileSystemCommand(new FileSystemCommand { Operation = FileSystemOperation.Delete, SourceFileName = copy }).OperationResult);

                var written = client.ExecuteEventViewerCommand(new EventViewerCommand { Operation = EventViewerOperation.SetValue, LogName = "Application", Source = "AgentSystemTests", Level = "Information", EventId = 7, Message = "written by the test" });
                Assert.Equal(EventViewerOperationResult.Success, written.OperationResult);
                // Reading with Days = 1 must return exactly one entry with this source, the one
                // just written.
                var read = client.ExecuteEventViewerCommand(new EventViewerCommand { Operation = EventViewerOperation.GetValue, LogName = "Application", Source = "AgentSystemTests", Days = 1 });
                Assert.Equal("written by the test", Assert.Single(read.Value).Message);
            }
        }

        [Fact]
        public async Task ListPermissions_GivesTheRulesOfEachPath_AndTheErrorOfAMissingOne()
        {
            // The root of the file-system commands is a relative path off Windows, in the agent system's working folder: its own.
            var root = Path.Combine(AppContext.BaseDirectory, @"C:\ProgramData\Obrotro\WorkspaceCloud");
            // The command paths below are relative, such as "Logs/agent.log", and resolve against
            // this root.
            var logs = Directory.CreateDirectory(Path.Combine(root, "Logs")).FullName;
            File.WriteAllText(Path.Combine(logs, "agent.log"), "started");
            // The file grants only the user read and write, so one Allow rule with "Write, Read"
            // comes back. The folder adds group read, so a second entry with "Read" comes back for
            // it.
            File.SetUnixFileMode(Path.Combine(logs, "agent.log"), UnixFileMode.UserRead | UnixFileMode.UserWrite);
            File.SetUnixFileMode(logs, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute | UnixFileMode.GroupRead);

            using (var client = new PrivilegedCmdClient(_log))
            {
                var file = await client.ExecuteFileSystemApiCommand(new FileSystemCommand { Operation = FileSystemOperation.ListPermissions, SourceFileName = "Logs/agent.log" });
                var folder = await client.ExecuteFileSystemApiCommand(new FileSystemCommand { Operation = FileSystemOperation.ListPermissions, SourceFileName = "Logs" });
                var missing = await client.ExecuteFileSystemApiCommand(new FileSystemCommand { Operation = FileSystemOperation.ListPermissions, SourceFileName = "Logs/missing.log" });

                // As the watchdog sends the result on, in JSON.
                Assert.Equal("[{\"PermissionType\":\"Allow\",\"User\":\"" + Environment.UserName + "\",\"AccessType\":\"Write, Read\",\"Inherited\":false}]", Newtonsoft.Json.JsonConvert.SerializeObject(file.Message));
                Assert.Equal(2, folder.Message.Count);
                Assert.Contains("\"AccessType\":\"Read\"", Newtonsoft.Json.JsonConvert.SerializeObject(folder.Message[1]));
                Assert.Equal(FileSystemOperationResult.Error, missing.OperationResult);
                // A missing path gives Error, with a message that starts with the exception type
                // name and " : ".
                Assert.StartsWith("System.IO.FileNotFoundException : ", (string)Assert.Single(missing.Message));
            }

            // The root is deleted only when every assertion above passes.
            Directory.Delete(root, true);
        }

        [Fact]
        public void PrivilegedCmd_GivesHealthDataAndProtectsData()
        {
            // The memory counter log as the data collector set writes it, in the agent system's temp folder.
            var healthData = TestEnvironment.Folder(Path.Combine("tmp", @"ObrotroLogs\CloudServicesHealthData"));
            // It replaces the first sample that the running Memory set writes at start, once that sample is written whole.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(healthData, "Memory.csv")) && File.ReadAllLines(Path.Combine(healthData, "Memory.csv")).Length >= 2, TimeSpan.FromSeconds(60)));
            var now = DateTime.UtcNow;
            // Two samples are written one and two minutes back, within the 5-minute window asked
            // for below. Invariant formatting keeps the dates readable under any culture.
            File.WriteAllLines(Path.Combine(healthData, "Memory.csv"), new[]
            {
                "\"(PDH-CSV 4.0) (Coordinated Universal Time)(0)\",\"\\\\HOST\\Memory\\Available MBytes\"",
                FormattableString.Invariant($"\"{now.AddMinutes(-2):MM/dd/yyyy HH:mm:ss.fff}\",\"1000\""),
                FormattableString.Invariant($"\"{now.AddMinutes(-1):MM/dd/yyyy HH:mm:ss.fff}\",\"3000\"")
            });

            using (var client = new PrivilegedCmdClient(_log))
            {
                var processes = client.GetProcessesHealthData();
                Assert.True(processes.IsSuccess, processes.ErrorMessage);
                // The agent system runs under dotnet, so that process name must appear.
                Assert.Contains(processes.ResultObject, p => p.Name == "dotnet");

                // "Missing" names a process that does not exist, and it adds no metrics.
                var metrics = client.GetMetricsHealthData(TimeSpan.FromMinutes(5), new[] { new AgentProcess { Name = "AgentSystem", ProcessName = "dotnet" }, new AgentProcess { Name = "Missing", ProcessName = "no-such-process" } });
                Assert.True(metrics.IsSuccess, metrics.ErrorMessage);
                var processMetrics = metrics.ResultObject.Where(m => m.Type == "Process").ToList();
                Assert.Equal(2, processMetrics.Count);
                // Both process metrics come from the AgentSystem entry, so the missing process
                // adds none.
                Assert.All(processMetrics, m => Assert.Equal("AgentSystem", m.Provider));
                Assert.Contains(processMetrics, m => m.SubType == @"\Process(dotnet)\Working Set" && m.LiveData.Value > 0);
                var memory = Assert.Single(metrics.ResultObject, m => m.Type == "Memory");
                // Live data is the latest sample, 3000. The sampled average over the window is
                // (1000 + 3000) / 2 = 2000.
                Assert.Equal((3000f, 2000f), (memory.LiveData.Value, memory.SampledAverageData.Value));

                var encrypted = client.DataProtectorEncrypt("secret text");
                Assert.NotEqual("secret text", encrypted);
                // The round trip must return the text exactly, while the encrypted form must
                // differ from it.
                Assert.Equal("secret text", client.DataProtectorDecrypt(encrypted));
            }
        }

        [Fact]
        public async Task Metrics_AreSampledByTheDataCollectorSetsThatTheAgentSystemStarts()
        {
            using (var client = new PrivilegedCmdClient(_log))
            {
                var watch = Stopwatch.StartNew();
                IList<Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData.MetricData> metrics;
                // The loop polls every 500 ms, with a null process list, until both Disk and
                // Processor metrics appear, and fails after 60 seconds.
                while (!(metrics = client.GetMetricsHealthData(TimeSpan.FromMinutes(5), null).ResultObject).Any(m => m.Type == "Disk") || !metrics.Any(m => m.Type == "Processor"))
                {
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "no counter was sampled");
                    await Task.Delay(500);
                }

                // The disk counter is for the root mount "/". Both metrics must carry a sampled
                // average as well as live data.
                Assert.Contains(metrics, m => m.Type == "Disk" && m.SubType == @"\LogicalDisk(/)\Free Megabytes" && m.LiveData.Value > 0 && m.SampledAverageData != null);
                Assert.Contains(metrics, m => m.Type == "Processor" && m.SubType == @"\Processor(_Total)\% Processor Time" && m.SampledAverageData != null);
            }
        }

        private static Process StartCopyOfSleep(string name)
        {
            var path = Path.Combine(TestEnvironment.Folder("bin"), name);
            // Copying gives the process the chosen file name as its process name, and the mode
            // bits make the copy executable by the user.
            File.Copy("/bin/sleep", path, true);
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // The copy sleeps 60 seconds, far longer than the 5-second waits in the tests, so an
            // exit in time shows the agent system ended it.
            return Process.Start(new ProcessStartInfo(path, "60") { UseShellExecute = false });
        }
    }
}

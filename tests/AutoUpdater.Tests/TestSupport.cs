using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Xunit;

// Every test points the stand-ins at a folder of its own through process-wide environment variables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoUpdater.Tests
{
    /// <summary>
    /// One machine for one test: registry, event logs, services, scheduled tasks, Service Bus queues, pipes and the temp
    /// folder of the stand-ins all live beneath <see cref="Root"/>, and the programs run against it as child processes.
    /// </summary>
    internal sealed class TestMachine : IDisposable
    {
        public const string ConnectionString = "Endpoint=sb://logs.servicebus.example/;SharedAccessKeyName=send;SharedAccessKey=c2VjcmV0";
        public const string QueueName = "autoupdaterlogs";
        public const string AgentAdministration = @"SOFTWARE\Obrotro\CloudServices\AgentAdministration";
        public const string AgentFoundation = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation";

        private static readonly string BaseFolder = Path.GetTempPath();

        public TestMachine()
        {
            Root = Path.Combine(BaseFolder, "autoupdater-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Folder("registry"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Folder("windows"));
            Environment.SetEnvironmentVariable("OBROTRO_SERVICEBUS_ROOT", Folder("servicebus"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Folder("pipes"));
            Environment.SetEnvironmentVariable("OBROTRO_REBOOT_REQUIRED_FILE", Path.Combine(Root, "reboot-required"));
            Environment.SetEnvironmentVariable("TMPDIR", Folder("tmp"));

            // The agent foundation is installed: its key exists.
            Registry.LocalMachine.CreateSubKey(AgentFoundation).Dispose();
        }

        public string Root { get; }

        /// <summary>The setup log folder of the install logs, as both programs find it in the temp folder.</summary>
        public string InstallLogFolder => Folder(Path.Combine("tmp", @"ObrotroLogs\CloudServicesSetup\"));

        public string Folder(string name) => Directory.CreateDirectory(Path.Combine(Root, name)).FullName;

        public (int ExitCode, string Output) Run(string program, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000), program + " did not end.");
            return (process.ExitCode, output + error.Result);
        }

        public static void SetMachineValue(string key, string name, object value, RegistryValueKind kind)
        {
            using var subKey = Registry.LocalMachine.CreateSubKey(key);
            subKey.SetValue(name, value, kind);
        }

        public static object GetMachineValue(string key, string name)
        {
            using var subKey = Registry.LocalMachine.OpenSubKey(key);
            return subKey?.GetValue(name);
        }

        /// <summary>The messages of an event log, as the programs' event logger wrote them (JSON with the transaction id).</summary>
        public static List<string> EventLogMessages(string logName) =>
            new EventLog(logName).Entries.Cast<EventLogEntry>()
                .Select(e => JsonDocument.Parse(e.Message).RootElement.GetProperty("Message").GetString())
                .ToList();

        /// <summary>A service in (or replaced in) the table of the service stand-in; a running one has this test process as its process.</summary>
        public void AddService(string name, bool running, bool canStop = true)
        {
            var table = Path.Combine(Folder(Path.Combine("windows", "services")), "services.json");
            var services = File.Exists(table) ? JsonSerializer.Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(table)) : new List<Dictionary<string, object>>();
            services.RemoveAll(s => string.Equals(s["ServiceName"].ToString(), name, StringComparison.OrdinalIgnoreCase));
            services.Add(new Dictionary<string, object> { ["ServiceName"] = name, ["DisplayName"] = name, ["Command"] = "/bin/sleep", ["Arguments"] = "600", ["CanStop"] = canStop });
            File.WriteAllText(table, JsonSerializer.Serialize(services));
            if (running)
            {
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(table), name + ".pid"), Environment.ProcessId.ToString());
            }
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// An agent machine the updater works on: the three agent services and the Windows servicing services, the installed
    /// connector bundle with its uninstaller, and the AutoUpdateTask that the agent system registered to run the updater
    /// from AutoUpdater/Updater (the logger program lies in AutoUpdater/Logger).
    /// </summary>
    internal sealed class AgentMachine : IDisposable
    {
        public const string BundleUpgradeCode = "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";

        /// <summary>Where the updater looks for the downloaded connector bundle, the machine's program-data folder.</summary>
        private static readonly string CachedBundle =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obrotro\\WorkspaceCloud\\InstallExes\\cwcconnector.exe";

        private static readonly Lazy<string> SignerCertificate = new Lazy<string>(CreateSignerCertificate);

        public AgentMachine()
        {
            Machine = new TestMachine();
            foreach (var service in new[] { "ObrotroWorkspaceCloudAgentSystem", "ObrotroWorkspaceCloudAgentWatchDog", "ObrotroWorkspaceCloudAgentLogger" })
            {
                Machine.AddService(service, running: true);
            }

            Machine.AddService("TrustedInstaller", running: false);
            Machine.AddService("msiserver", running: false);

            var installed = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5D4C3B2A-1F0E-4D3C-8B7A-6F5E4D3C2B1A}";
            TestMachine.SetMachineValue(installed, "BundleUpgradeCode", new[] { BundleUpgradeCode }, RegistryValueKind.MultiString);
            TestMachine.SetMachineValue(installed, "BundleVersion", "1.0.0.0", RegistryValueKind.String);
            TestMachine.SetMachineValue(installed, "DisplayVersion", "1.0.0.0", RegistryValueKind.String);
            TestMachine.SetMachineValue(installed, "QuietUninstallString", $"\"{Installer("installed", 0)}\" /uninstall /quiet", RegistryValueKind.String);

            var updaterFolder = Machine.Folder(Path.Combine("AutoUpdater", "Updater"));
            LoggerFolder = Machine.Folder(Path.Combine("AutoUpdater", "Logger"));
            using (var taskService = new TaskService())
            {
                var task = taskService.NewTask();
                task.Actions.Add(new ExecAction(Path.Combine(updaterFolder, "Obrotro.CloudServices.AutoUpdater.Updater.exe"), "updater arguments"));
                taskService.RootFolder.RegisterTaskDefinition("AutoUpdateTask", task, TaskCreation.CreateOrUpdate, "SYSTEM", null, TaskLogonType.ServiceAccount);
            }
        }

        public TestMachine Machine { get; }

        public string LoggerFolder { get; }

        /// <summary>Each line: the bundle that ran and its arguments.</summary>
        public List<string> InstallerRuns
        {
            get
            {
                var file = Path.Combine(Machine.Root, "installer-runs.txt");
                return File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
            }
        }

        /// <summary>
        /// A connector bundle stand-in: a script that records its run and ends with the exit code. A signed bundle carries
        /// its signer's certificate, which the certificate loader finds in the file (on Linux a PEM block in it), as it
        /// finds the Authenticode signer certificate in a signed bundle on Windows.
        /// </summary>
        public string Installer(string name, int exitCode, bool signed = true)
        {
            var path = Path.Combine(Machine.Folder(Path.Combine("bundles", name)), "cwcconnector.sh");
            var script = "#!/bin/sh\n" +
                         $"echo \"{name} $*\" >> \"{Path.Combine(Machine.Root, "installer-runs.txt")}\"\n" +
                         $"exit {exitCode}\n" +
                         (signed ? SignerCertificate.Value : string.Empty);
            File.WriteAllText(path, script);
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return path;
        }

        /// <summary>Runs the updater on a new bundle, with the installed bundle as the backup, as the agent system starts it.</summary>
        public (int ExitCode, string Output) RunUpdater(string newBundle, string backupBundle, string transactionId = "tx-update")
        {
            File.Copy(newBundle, CachedBundle, true);
            return Machine.Run("Obrotro.CloudServices.AutoUpdater.Updater", newBundle, backupBundle, TestMachine.ConnectionString, TestMachine.QueueName, "true", transactionId);
        }

        public static StoredTask Task(string name)
        {
            using var taskService = new TaskService();
            var task = taskService.GetTask(name);
            return task == null ? null : new StoredTask(task.Enabled, (ExecAction)task.Definition.Actions[0]);
        }

        public static int? RetryCount(string name) => (int?)TestMachine.GetMachineValue(TestMachine.AgentAdministration, name);

        public void Dispose()
        {
            File.Delete(CachedBundle);
            Machine.Dispose();
        }

        private static string CreateSignerCertificate()
        {
            using var key = RSA.Create(2048);
            var subject = new X500DistinguishedNameBuilder();
            subject.AddCommonName("Obrotro Systems, Inc.");
            var request = new CertificateRequest(subject.Build(), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.3") }, false));
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            return certificate.ExportCertificatePem() + "\n";
        }
    }

    internal sealed record StoredTask(bool Enabled, ExecAction Action);
}

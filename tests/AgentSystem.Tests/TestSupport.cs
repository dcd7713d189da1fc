using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Xunit;

// The agent system and the agent logger tests share the registry settings of the agent, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AgentSystem.Tests
{
    internal static class TestEnvironment
    {
        public static string Root { get; private set; }

        /// <summary>Keeps the registry, pipes and Windows stand-in state of this run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Root = Path.Combine(Path.GetTempPath(), "agentsystem-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Path.Combine(Root, "pipes"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(Root, "windows"));
            Environment.SetEnvironmentVariable("OBROTRO_REBOOT_REQUIRED_FILE", Path.Combine(Root, "reboot-required"));
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => CleanUp();
        }

        /// <summary>
        /// Removes the state of the tests that have run; the next test makes what it needs again. The test host may
        /// end before its exit handler is through, so the tests call this too.
        /// </summary>
        public static void CleanUp()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        public static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Root, name)).FullName;

        /// <summary>The stand-ins of the Windows programs that the agent system starts, put on its PATH as the README's start commands do.</summary>
        public static string WindowsPrograms => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Obrotro.Stubs.WindowsPrograms"));

        public static void SetMachineValue(string key, string name, object value, RegistryValueKind kind)
        {
            using (var subKey = Registry.LocalMachine.CreateSubKey(key))
            {
                subKey.SetValue(name, value, kind);
            }
        }
    }

    /// <summary>
    /// The agent system started as its own program in the console, "dotnet Obrotro.CloudServices.AgentSystem.dll /I",
    /// with its logs beneath the test folder.
    /// </summary>
    public sealed class AgentSystemProcess : IDisposable
    {
        private static readonly string[] Endpoints = { "secret", "privilegedcmd", "bootstrap", "registry", "recoverycmd" };

        private readonly Process _process;

        public AgentSystemProcess()
        {
            TestEnvironment.SetMachineValue(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration", "PluginLogFileLocation", TestEnvironment.Folder("plugins"), RegistryValueKind.String);
            TestEnvironment.SetMachineValue(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration", "InstallLogsFileLocation", TestEnvironment.Folder("install-logs"), RegistryValueKind.String);
            // The data collector sets sample at start and then hourly, so that a counter log that a test writes stays as written.
            TestEnvironment.SetMachineValue(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration", "PerformanceCounterIntervalInSeconds", 3600, RegistryValueKind.DWord);

            var dll = Path.Combine(AppContext.BaseDirectory, "Obrotro.CloudServices.AgentSystem.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" /I")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                Environment = { ["TMPDIR"] = TestEnvironment.Folder("tmp"), ["PATH"] = TestEnvironment.WindowsPrograms + ":" + Environment.GetEnvironmentVariable("PATH") }
            });
            _process.StandardInput.WriteLine();

            var pipes = Path.Combine(TestEnvironment.Root, "pipes");
            var watch = Stopwatch.StartNew();
            while (!Endpoints.All(e => File.Exists(Path.Combine(pipes, "agentsystem." + e + ".sock"))))
            {
                Assert.False(_process.HasExited, "The agent system ended at start.");
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "The agent system did not open its endpoints.");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            _process.StandardInput.WriteLine();
            if (!_process.WaitForExit(30000))
            {
                _process.Kill();
            }

            _process.Dispose();
            TestEnvironment.CleanUp();
        }
    }

    [CollectionDefinition(Name)]
    public sealed class AgentSystemCollection : ICollectionFixture<AgentSystemProcess>
    {
        public const string Name = "AgentSystem";
    }

    internal sealed class TestLogContext : ILogContext, ILogger
    {
        public TestLogContext()
        {
            Transaction = new TransactionContext(this);
        }

        public List<string> Lines { get; } = new List<string>();
        public ILogger Log => this;
        public ITransactionContext Transaction { get; }

        private void Add(string message)
        {
            lock (Lines)
            {
                Lines.Add(message);
            }
        }

        public void Verbose(string format, params object[] args) => Add(string.Format(format, args));
        public void Verbose(string message) => Add(message);
        public void Information(string format, params object[] args) => Add(string.Format(format, args));
        public void Information(string message) => Add(message);
        public void Warning(string format, params object[] args) => Add(string.Format(format, args));
        public void Warning(string message) => Add(message);
        public void Error(string format, params object[] args) => Add(string.Format(format, args));
        public void Error(string message) => Add(message);
        public void Critical(string format, params object[] args) => Add(string.Format(format, args));
        public void Critical(string message) => Add(message);
    }
}

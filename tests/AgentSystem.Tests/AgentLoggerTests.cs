/*
 * Runs the agent logger end to end as a child dotnet process, and drives two of its parts
 * directly. In the console test, this process serves the logger's cloud configuration over a named
 * pipe and drops component log files into the plugin folder. It then reads the gzipped, base64
 * message bodies that the logger writes as files under the queue folder. The other two tests build
 * settings from registry values written just before, then call ArchiveAdministrator and
 * LogFileAccessor themselves. Every test writes its registry values first, because settings are
 * read when they are created or when the process starts, and Dispose deletes the run folder
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Obrotro.CloudServices.AgentLogger.Core;
using Obrotro.CloudServices.AgentLogger.Core.Logging.Local;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Xunit;

namespace AgentSystem.Tests
{
    /// <summary>
    /// The agent logger started as its own program in the console, "dotnet Obrotro.CloudServices.AgentLogger.dll /I",
    /// with the watchdog's cloud configuration endpoint played by this process and the Service Bus stand-in as the
    /// log queue.
    /// </summary>
    public class AgentLoggerTests : IDisposable
    {
        /// <summary>
        /// Key under HKLM whose values configure the logger; TestEnvironment.SetMachineValue
        /// creates it when missing, so each test can write its values in any order before settings
        /// are created.
        /// </summary>
        private const string AdministrationKey = @"SOFTWARE\Obrotro\CloudServices\AgentAdministration";

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so one test's
        /// registry values, logs and archives are gone before the next test runs; CleanUp ignores
        /// an IOException, so a file still held open does not fail the test.
        /// </summary>
        public void Dispose()
        {
            TestEnvironment.CleanUp();
        }

        private sealed class CloudConfigurationProvider : ICloudConfigurationProvider
        {
            public string GetLogQueueConnectionString() => "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=logger;SharedAccessKey=key";
            public string GetLogQueueName() => "logs";
            public bool IsEnabled() => true;
            public string GetServiceAddress(string serviceName) => null;
            public string GetSigningKey() => null;
            public string GetServiceKeySigningAlgorithm() => null;
            public string GetSignedKey(string url) => null;
            public string GetServiceBusConnectionString() => null;
            public string GetSignalBusConnectionString() => null;
            public bool IsMessageBrokerEnabled() => false;
            public string GetCustomerName() => "customer";
            public string GetCustomerOrgId() => null;
            public string GetServiceProfileName() => null;
            public string GetEdgeServerId() => null;
            public string GetResourceLocationId() => null;
            public string GetRegisteredServiceName() => null;
            public string GetEdgeServerVersion() => null;
            public bool IsInMaintenance() => false;
            public int NetBiosQueryTimeout() => 0;
        }

        /// <summary>
        /// The plugin log must be collected (its file deleted), its lines must reach the first
        /// queue message gzipped, the uploaded file must be archived, and an install log older than
        /// five minutes must be uploaded as well.
        /// </summary>
        [Fact]
        public void Logger_CollectsPluginLogUploadsItGzippedAndArchivesIt()
        {
            var root = TestEnvironment.Folder("logger");
            var plugins = Path.Combine(root, "plugins");
            var archive = Path.Combine(root, "archive");
            TestEnvironment.SetMachineValue(AdministrationKey, "LogFileLocation", Path.Combine(root, "logs"), RegistryValueKind.String);
            TestEnvironment.SetMachineValue(AdministrationKey, "ArchiveFileLocation", archive, RegistryValueKind.String);
            TestEnvironment.SetMachineValue(AdministrationKey, "PluginLogFileLocation", plugins, RegistryValueKind.String);
            TestEnvironment.SetMachineValue(AdministrationKey, "InstallLogsFileLocation", TestEnvironment.Folder(Path.Combine("logger", "install")), RegistryValueKind.String);
            // One-second frames and a three-second upload age make the current log file uploadable
            // within a few seconds, well inside the 60-second bound of WaitFor.
            TestEnvironment.SetMachineValue(AdministrationKey, "MinimumSecondsInLogMessageFrame", 1, RegistryValueKind.DWord);
            TestEnvironment.SetMachineValue(AdministrationKey, "MaximumSecondsBeforeUploadable", 3, RegistryValueKind.DWord);

            // WCF accepts a service instance passed to ServiceHost only with
            // InstanceContextMode.Single, so the behavior is changed before the host is opened.
            var host = new ServiceHost(new CloudConfigurationProvider());
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(ICloudConfigurationProvider), new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport),
                new Uri("net.pipe://localhost/Foundation/GetCloudConfiguration"));
            // Opened before the logger starts, so that its first configuration request finds the
            // pipe endpoint.
            host.Open();

            var queue = Path.Combine(root, "servicebus", "127.0.0.1", "logs");
            // "/I" runs the logger in the console; the test writes one line to its standard input
            // right after start and another in the finally block to stop it.
            var startInfo = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Obrotro.CloudServices.AgentLogger.dll")}\" /I")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // The logger's queue messages land as .msg files below this folder, in the subfolder
            // held by queue.
            startInfo.Environment["OBROTRO_SERVICEBUS_ROOT"] = Path.Combine(root, "servicebus");
            // An installer's log in the temp folder, older than the five minutes in which a log may still be written.
            startInfo.Environment["TMPDIR"] = TestEnvironment.Folder(Path.Combine("logger", "tmp"));
            // The folder name holds a backslash; off Windows this is one folder named that way,
            // not two nested ones.
            var installLog = Path.Combine(TestEnvironment.Folder(Path.Combine("logger", "tmp", @"ObrotroLogs\CloudServicesSetup")), "GALNOZOConnector_20260102120000.log");
            File.WriteAllText(installLog, "installer step done");
            File.SetLastWriteTimeUtc(installLog, DateTime.UtcNow.AddMinutes(-10));
            using (var logger = Process.Start(startInfo))
            using (var writing = new CancellationTokenSource())
            {
                try
                {
                    // Drains the redirected standard output in the background; left unread, the
                    // child could block once the pipe buffer fills.
                    logger.BeginOutputReadLine();
                    logger.StandardInput.WriteLine();

                    // A component's log file; the logger takes it into its current log file and deletes it.
                    WritePluginLog(plugins, "ConnectivityCheck.first.log", "check one passed%#End#%check two passed%#End#%");
                    // The file is written as pending.tmp and then moved, so its disappearance
                    // means the logger took the whole content.
                    WaitFor(() => !File.Exists(Path.Combine(plugins, "ConnectivityCheck", "ConnectivityCheck.first.log")), "the first log was not collected");

                    // Lines keep coming, in every frame of the logger as on a running machine; the current log file still
                    // rolls over at its upload age and goes to upload.
                    Task.Run(async () =>
                    {
                        for (var i = 0; !writing.IsCancellationRequested; i++)
                        {
                            // The index makes every name new, so File.Move never meets a file of
                            // the same name that is still waiting to be collected.
                            WritePluginLog(plugins, $"ConnectivityCheck.next{i}.log", "check three passed%#End#%");
                            await Task.Delay(300);
                        }
                    });

                    WaitFor(() => Directory.Exists(queue) && Directory.GetFiles(queue, "*.msg").Any(), "nothing was uploaded");
                    // Each message is a JSON object whose Body is base64 text of gzip data; the
                    // first file by name is read and decoded.
                    var message = JsonDocument.Parse(File.ReadAllBytes(Directory.GetFiles(queue, "*.msg").OrderBy(f => f).First()));
                    var body = Gunzip(message.RootElement.GetProperty("Body").GetBytesFromBase64());
                    Assert.Contains("check one passed", body);
                    Assert.Contains("check two passed", body);

                    WaitFor(() => Directory.Exists(archive) && Directory.GetFiles(archive, "AgentLoggerLog*.log").Any(), "the uploaded file was not archived");
                    // The install log may go out in any message, so every .msg file is decoded and
                    // searched, not only the first one.
                    WaitFor(() => Directory.GetFiles(queue, "*.msg").Any(m => Gunzip(JsonDocument.Parse(File.ReadAllBytes(m)).RootElement.GetProperty("Body").GetBytesFromBase64()).Contains("installer step done")), "the install log was not uploaded");
                }
                finally
                {
                    // The writer is stopped first, so no new plugin file appears while the logger
                    // shuts down; the second input line then asks the logger to stop.
                    writing.Cancel();
                    logger.StandardInput.WriteLine();
                    Assert.True(logger.WaitForExit(30000), "the logger did not stop");
                    // Closed only after the logger has exited or the 30-second wait has run out.
                    host.Close();
                }

                // Checked after the finally block, so this runs only when the body and the exit
                // wait both passed.
                Assert.Equal(0, logger.ExitCode);
            }
        }

        /// <summary>
        /// Each file is 256 lines of 1,024 bytes (1,023 x plus a newline), so 262,144 bytes, and
        /// six files make 1,572,864. The 1 MB limit is 1,048,576 bytes, and the 10 percent margin
        /// raises the trigger to about 1,153,434. The archive is over both, so the two oldest files
        /// go, which is 524,288 bytes and 512 lines. That leaves four files and exactly 1,048,576
        /// bytes.
        /// </summary>
        [Fact]
        public async Task ArchiveQuota_OverLimitAndMargin_DeletesOldestFilesDownToTheLimit()
        {
            var root = TestEnvironment.Folder("quota");
            var archive = TestEnvironment.Folder(Path.Combine("quota", "archive"));
            TestEnvironment.SetMachineValue(AdministrationKey, "LogFileLocation", Path.Combine(root, "logs"), RegistryValueKind.String);
            TestEnvironment.SetMachineValue(AdministrationKey, "ArchiveFileLocation", archive, RegistryValueKind.String);
            TestEnvironment.SetMachineValue(AdministrationKey, "MaximumLogSpaceMegabytes", 1, RegistryValueKind.DWord);
            TestEnvironment.SetMachineValue(AdministrationKey, "AllowedPercentageAboveMaxLogSpace", 10, RegistryValueKind.DWord);
            TestEnvironment.SetMachineValue(AdministrationKey, "MinimumFreeSpaceMegabytes", 0, RegistryValueKind.DWord);

            // Six archived files of 256 KB, oldest first: 1.5 MB against a limit of 1 MB plus 10 percent.
            var line = new string('x', 1023);
            for (var i = 0; i < 6; i++)
            {
                var file = Path.Combine(archive, $"AgentLoggerLog_{i}.log");
                File.WriteAllText(file, string.Concat(Enumerable.Repeat(line + "\n", 256)));
                // File i is 10 - i minutes old, so AgentLoggerLog_0 is the oldest and
                // AgentLoggerLog_5 the newest; deleting by age removes _0 and _1.
                File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(i - 10));
            }

            var log = new TestLogContext();
            // Reads the registry values written above, so it has to come after them.
            var settings = SettingsFactory.CreateSettings(log, CancellationToken.None);
            var administrator = new ArchiveAdministrator(settings, log);
            administrator.Initialize();
            // Collects the lines that Verify writes to the buffer; the single expected line is the
            // deletion summary.
            var localLogManager = new BufferOnlyLocalLogManager();

            await administrator.Verify(100, localLogManager, CancellationToken.None);

            Assert.Equal(new[] { "AgentLoggerLog_2.log", "AgentLoggerLog_3.log", "AgentLoggerLog_4.log", "AgentLoggerLog_5.log" },
                Directory.GetFiles(archive).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains("Payload=Deleted 512 lines, 524288 bytes", Assert.Single(localLogManager.Lines));
            // Four remaining files of 262,144 bytes each.
            Assert.Equal(1024UL * 1024, administrator.GetSize(LogFileLocation.Archive));
        }

        [Fact]
        public void InProgressLog_BatchOverTheMaximumSize_RollsOverInsteadOfGrowingPastIt()
        {
            var logs = Path.Combine(TestEnvironment.Folder("rollover"), "logs");
            TestEnvironment.SetMachineValue(AdministrationKey, "LogFileLocation", logs, RegistryValueKind.String);
            // A 100-byte cap per file; the 3600-second upload age keeps any file from rolling over
            // by age during the test, so only size starts a new file.
            TestEnvironment.SetMachineValue(AdministrationKey, "MaximumLogFileSizeBytes", 100, RegistryValueKind.DWord);
            TestEnvironment.SetMachineValue(AdministrationKey, "MaximumSecondsBeforeUploadable", 3600, RegistryValueKind.DWord);
            var settings = SettingsFactory.CreateSettings(new TestLogContext(), CancellationToken.None);

            // Five lines of 40 bytes: two fit in a file of at most 100 bytes.
            new LogFileAccessor(settings).WriteLogsToInProgressLogFile(Enumerable.Range(0, 5).Select(i => new string((char)('a' + i), 40)));

            // The five lines, 'a' to 'e' each repeated 40 times, go two per file: 2 + 2 + 1 gives
            // three files, each no larger than 100 bytes. The search includes subfolders of logs.
            var files = Directory.GetFiles(logs, "AgentLoggerLog*.log", SearchOption.AllDirectories);
            Assert.Equal(3, files.Length);
            Assert.All(files, f => Assert.True(new FileInfo(f).Length <= 100, f + " is " + new FileInfo(f).Length + " bytes"));
        }

        /// <summary>
        /// Keeps every buffered message in Lines; the other members do nothing or return null,
        /// because the quota test needs only the buffer.
        /// </summary>
        private sealed class BufferOnlyLocalLogManager : ILocalLogManager
        {
            public System.Collections.Generic.List<string> Lines { get; } = new System.Collections.Generic.List<string>();
            public void WriteLogMessageToBuffer(string logMessage) => Lines.Add(logMessage);
            public string GetUploadableLogFile() => null;
            public void SetFileUploadResult(string logFile, FileUploadResult result) { }
            public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public void Initialize() { }
            public void Dispose() { }
        }

        /// <summary>
        /// Writes pending.tmp and renames it, so the .log name appears only with its full content;
        /// File.Move throws if the target exists, so each call needs a new name.
        /// </summary>
        private static void WritePluginLog(string plugins, string name, string content)
        {
            var folder = Directory.CreateDirectory(Path.Combine(plugins, "ConnectivityCheck")).FullName;
            var pending = Path.Combine(folder, "pending.tmp");
            File.WriteAllText(pending, content);
            File.Move(pending, Path.Combine(folder, name));
        }

        /// <summary>
        /// Decompresses a message body and reads it as UTF-8 text.
        /// </summary>
        private static string Gunzip(byte[] bytes)
        {
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Polls every 200 ms; once 60 seconds have passed, the next false result fails the test
        /// with the given text. An exception thrown by the condition propagates at once.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string failure)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), failure);
                Thread.Sleep(200);
            }
        }
    }
}

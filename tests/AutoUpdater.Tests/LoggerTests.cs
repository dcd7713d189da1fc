using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.Win32;
using Xunit;

namespace AutoUpdater.Tests
{
    /// <summary>The log uploader, "Obrotro.CloudServices.AutoUpdater.Logger &lt;connection&gt; &lt;queue&gt; &lt;transactionId&gt;".</summary>
    public class LoggerTests
    {
        private const string Logger = "Obrotro.CloudServices.AutoUpdater.Logger";

        /// <summary>The uncompressed bodies of the messages sent to the queue, in order.</summary>
        private static string[] QueuedMessages(TestMachine machine)
        {
            var queue = Path.Combine(machine.Root, "servicebus", "logs.servicebus.example", TestMachine.QueueName);
            // A missing folder means nothing was ever sent, so the result is empty instead of an
            // exception.
            return !Directory.Exists(queue)
                ? Array.Empty<string>()
                : Directory.GetFiles(queue, "*.msg").OrderBy(f => f, StringComparer.Ordinal).Select(f =>
                {
                    // Body is a base64 JSON string, and its decoded bytes are a gzip stream.
                    var body = JsonDocument.Parse(File.ReadAllBytes(f)).RootElement.GetProperty("Body").GetBytesFromBase64();
                    using var gzip = new GZipStream(new MemoryStream(body), CompressionMode.Decompress);
                    using var reader = new StreamReader(gzip, Encoding.ASCII);
                    return reader.ReadToEnd();
                }).ToArray();
        }

        [Fact]
        public void WrongArgumentCount_ReturnsMinusOne()
        {
            using var machine = new TestMachine();

            // On Linux a process exit code arrives as one byte, so -1 is read back as 255, and the
            // cast to sbyte turns 255 into -1.
            Assert.Equal(-1, (sbyte)machine.Run(Logger, TestMachine.ConnectionString, TestMachine.QueueName).ExitCode);
        }

        [Fact]
        public void NothingToUpload_Returns10()
        {
            using var machine = new TestMachine();

            // With no updater entries and no install logs, the logger reports 10 and sends
            // nothing.
            Assert.Equal(10, machine.Run(Logger, TestMachine.ConnectionString, TestMachine.QueueName, "tx-logger").ExitCode);
            Assert.Empty(QueuedMessages(machine));
        }

        [Fact]
        public void RetryLimitOfOne_UploadsOnce()
        {
            using var machine = new TestMachine();
            TestMachine.SetMachineValue(TestMachine.AgentAdministration, "AutoUpdaterLoggerRetryLimit", 1, RegistryValueKind.DWord);
            // The digits in this name are what the logger stores as the install log cutoff, as the
            // upload test checks.
            File.WriteAllText(Path.Combine(machine.InstallLogFolder, "GALNOZOConnector_20261201093000_1234_x64.log"), "bundle installed\r\n");

            Assert.Equal(0, machine.Run(Logger, TestMachine.ConnectionString, TestMachine.QueueName, "tx-logger").ExitCode);
            // A limit of one still allows the single upload, and exactly one message results.
            Assert.Contains("LogEntry=bundle installed", Assert.Single(QueuedMessages(machine)));
        }

        [Fact]
        public void NoQueueConnection_ReportsFailure_AndKeepsTheCutoff()
        {
            using var machine = new TestMachine();
            File.WriteAllText(Path.Combine(machine.InstallLogFolder, "GALNOZOConnector_20261201093000_1234_x64.log"), "bundle installed\r\n");

            // No sender can be built without a connection string, so nothing is sent and the run must not claim success.
            Assert.Equal(-1, (sbyte)machine.Run(Logger, "", TestMachine.QueueName, "tx-logger").ExitCode);
            // A failed send leaves the cutoff unwritten, so a later run will offer the same log
            // again.
            Assert.Null(TestMachine.GetMachineValue(TestMachine.AgentFoundation, "LastInstallLogUploadedTimeStamp"));
        }

        [Fact]
        public void UpdaterEntriesAndNewInstallLogs_AreUploaded_AndTheCutoffsMoveForward()
        {
            using var machine = new TestMachine();
            using (var log = new EventLog("AutoUpdater") { Source = "AutoUpdater" })
            {
                log.WriteEntry("{\"Message\":\"Upgrade Succeeded\",\"TransactionId\":\"tx-update\"}", EventLogEntryType.Information, 101, 1);
            }

            // The entry's own write time is read back, because the stored cutoff must equal its
            // ticks.
            var written = new EventLog("AutoUpdater").Entries.Cast<EventLogEntry>().Single().TimeWritten;
            File.WriteAllText(Path.Combine(machine.InstallLogFolder, "GALNOZOConnector_20261201093000_1234_x64.log"), "bundle installed\r\n");

            var first = machine.Run(Logger, TestMachine.ConnectionString, TestMachine.QueueName, "tx-logger");

            Assert.Equal(0, first.ExitCode);
            var messages = QueuedMessages(machine);
            // The updater entry comes first and the install log line second, one message each.
            Assert.Equal(2, messages.Length);
            Assert.Contains("RoleName=AutoUpdater TransactionId=tx-update Message=Upgrade Succeeded", messages[0]);
            Assert.Contains("Message=GALNOZOConnector_20261201093000_1234_x64.log, Line=1, LogEntry=bundle installed", messages[1]);
            // The cutoffs are kept as registry strings: the ticks of the newest entry and the date in the newest log's name.
            Assert.Equal(written.Ticks.ToString(), TestMachine.GetMachineValue(TestMachine.AgentFoundation, "LastAutoUpdaterLogUploadedTimeStamp"));
            Assert.Equal("20261201093000", TestMachine.GetMachineValue(TestMachine.AgentFoundation, "LastInstallLogUploadedTimeStamp"));

            // Everything was sent, so the next run finds nothing new.
            Assert.Equal(10, machine.Run(Logger, TestMachine.ConnectionString, TestMachine.QueueName, "tx-logger").ExitCode);
            // The count stays at two, so the second run added nothing.
            Assert.Equal(2, QueuedMessages(machine).Length);
        }
    }
}

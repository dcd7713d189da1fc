/*
 * Tests agent logger settings against the registry's 64-bit HKLM view and the foundation
 * configuration service. The first test seeds identity values, starts the logging settings and
 * checks the header the install-log formatter builds. The second hosts a stub configuration
 * service on the foundation pipe address and reads the log queue name and connection string
 * through the settings. The third fills an install-log folder and sets an upload watermark, then
 * checks which logs are listed before and after marking them processed. Each test cancels its
 * token when done.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentLogger.Common;
using Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;
using Obrotro.CloudServices.AgentLogger.Common.Settings;
using Xunit;

namespace OnPremise.Tests
{
    public class AgentLoggerTests
    {
        /// <summary>Writes a value as the installer does, creating the key when missing.</summary>
        private static void SetRegistry(string key, string name, string value)
        {
            // CreateSubKey opens the key if it exists or creates it, in the 64-bit view, before
            // the value is written as a string.
            using var subKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(key);
            subKey.SetValue(name, value);
        }

        [Fact]
        public async Task InstallLogFormatter_HeaderCarriesRegistryIdentityAndMachine()
        {
            SetRegistry(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation", "EdgeServerId", "edge-17");
            SetRegistry(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation", "ResourceLocationId", "location-3");
            SetRegistry(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation", "CustomerName", "contoso");
            using var cancellation = new CancellationTokenSource();
            var settings = LoggingSettingsFactory.CreateSettings(new TestLogContext(), cancellation.Token);
            // The settings are started before formatting; the token is cancelled in finally so
            // their work ends whether or not the asserts pass.
            await settings.StartAsync(cancellation.Token);
            try
            {
                // Arguments are the log entry, its timestamp, the source file name and the line
                // number, which appear in the header as Message, Line and LogEntry.
                var line = new InstallPluginLogFormatter(settings).FormatLog("Installing", "2020-01-01T12:00:00Z", "setup.log", 7);

                // The double space before RoleName is part of the expected output.
                Assert.StartsWith($"TimeStamp=2020-01-01T12:00:00Z EdgeServerId=edge-17 MachineName={settings.Fqdn} MachineIP={settings.Ip} " +
                                  "ResourceLocationId=location-3 CustomerId=contoso  RoleName=AgentLogger Message=setup.log, Line=7, LogEntry=Installing", line);
                Assert.StartsWith(Dns.GetHostName(), settings.Fqdn);
                // The machine address used in the header is an IPv4 one.
                Assert.Equal(System.Net.Sockets.AddressFamily.InterNetwork, settings.Ip.AddressFamily);
            }
            finally
            {
                cancellation.Cancel();
            }
        }

        /// <summary>
        /// Only the two log-queue members answer; every other member throws NotSupportedException.
        /// </summary>
        private sealed class FoundationConfiguration : ICloudConfigurationProvider
        {
            public string GetLogQueueConnectionString() => "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=send;SharedAccessKey=a2V5";
            public string GetLogQueueName() => "agentlogs";
            public bool IsEnabled() => throw new NotSupportedException();
            public string GetServiceAddress(string serviceName) => throw new NotSupportedException();
            public string GetSigningKey() => throw new NotSupportedException();
            public string GetServiceKeySigningAlgorithm() => throw new NotSupportedException();
            public string GetSignedKey(string url) => throw new NotSupportedException();
            public string GetServiceBusConnectionString() => throw new NotSupportedException();
            public string GetSignalBusConnectionString() => throw new NotSupportedException();
            public bool IsMessageBrokerEnabled() => throw new NotSupportedException();
            public string GetCustomerName() => throw new NotSupportedException();
            public string GetCustomerOrgId() => throw new NotSupportedException();
            public string GetServiceProfileName() => throw new NotSupportedException();
            public string GetEdgeServerId() => throw new NotSupportedException();
            public string GetResourceLocationId() => throw new NotSupportedException();
            public string GetRegisteredServiceName() => throw new NotSupportedException();
            public string GetEdgeServerVersion() => throw new NotSupportedException();
            public bool IsInMaintenance() => throw new NotSupportedException();
            public int NetBiosQueryTimeout() => throw new NotSupportedException();
        }

        [Fact]
        public void LoggerSettings_GetsLogQueueFromFoundationService()
        {
            // Hosts the stub on the fixed foundation pipe address; the host is closed in finally
            // so later tests can open the same address.
            var host = TestEnvironment.Host<ICloudConfigurationProvider>(new FoundationConfiguration(), "net.pipe://localhost/Foundation/GetCloudConfiguration");
            using var cancellation = new CancellationTokenSource();
            try
            {
                using var settings = (LoggerSettings)SettingsFactory.CreateSettings(new TestLogContext(), cancellation.Token);

                Assert.Equal("agentlogs", settings.LogQueueName());
                Assert.Equal("Endpoint=sb://127.0.0.1/;SharedAccessKeyName=send;SharedAccessKey=a2V5", settings.LogQueueConnectionString());
            }
            finally
            {
                cancellation.Cancel();
                host.Close();
            }
        }

        private static void InstallLog(string folder, string name)
        {
            // Each log holds the text "log"; only its name and write time matter to the listing.
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "log");
            // Logs written in the last five minutes may still be in use by the installer.
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(-10));
        }

        [Fact]
        public void InstallLogs_ListsOnlyLogsPastTheUploadWatermark_AcrossNewTimestamps()
        {
            var folder = TestEnvironment.NewFolder("installlogs");
            SetRegistry(@"SOFTWARE\Obrotro\CloudServices\AgentAdministration", "InstallLogsFileLocation", folder);
            SetRegistry(@"SOFTWARE\Obrotro\CloudServices\AgentFoundation", "EdgeServerId", "edge-17");
            var registrySettings = new Settings();
            // The watermark is a timestamp plus a consecutive number, matched against the
            // _timestamp_number_ part of each log name.
            registrySettings.LastInstallLogUploadedTimeStamp = 20200101120000;
            registrySettings.LastInstallLogUploadedConsecutive = 2;
            // Same timestamp and number as the watermark, so it is treated as already uploaded and
            // left out.
            InstallLog(folder, "GALNOZOConnector_20200101120000_2_Setup.log");
            // Same timestamp with a higher number, so it is listed.
            InstallLog(folder, "GALNOZOConnector_20200101120000_3_Setup.log");
            // A later timestamp lists even with number 1; unrelated.log has no such name and is
            // ignored.
            InstallLog(folder, "GALNOZOConnectorComponents_20200102080000_1_Agent.log");
            InstallLog(folder, "unrelated.log");
            using var cancellation = new CancellationTokenSource();
            using var loggerSettings = (LoggerSettings)SettingsFactory.CreateSettings(new TestLogContext(), cancellation.Token);
            var dataAccess = new InstallLogsFileDataAccess(loggerSettings, new TestLogContext(), registrySettings);

            // Files come back ordered by timestamp and then number.
            var files = dataAccess.GetLogFiles().ToList();
            Assert.Equal(new[] { "GALNOZOConnector_20200101120000_3_Setup.log", "GALNOZOConnectorComponents_20200102080000_1_Agent.log" },
                         files.Select(f => f.LogFileName));
            // The date comes from the name's 20200102080000 part, written as an ISO 8601 UTC
            // string.
            Assert.Equal("2020-01-02T08:00:00.0000000Z", files[1].LogDateAsString);
            // Each file is marked processed in listing order, leaving the watermark at the last
            // file's timestamp and number, as the next listing shows.
            files.ForEach(f => f.FileProcessed());

            // The next log of the same installation, written after the upload, is still picked up.
            InstallLog(folder, "GALNOZOConnectorComponents_20200102080000_2_Agent.log");
            // Number 2 under the same newer timestamp is past the moved watermark, so it is the
            // only file listed.
            Assert.Equal(new[] { "GALNOZOConnectorComponents_20200102080000_2_Agent.log" }, dataAccess.GetLogFiles().Select(f => f.LogFileName));
            cancellation.Cancel();
        }
    }
}

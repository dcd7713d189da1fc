/*
 * Tests AgentServicesManager against a services.json table that the constructor writes before each
 * test. The table lists an agent service that records its process id and keeps running, and a
 * logger service whose command exits at once with failure. EnsureServiceIsStarted is checked for a
 * stopped service, an already running one and an unknown name. UpdateServicesStatus is checked
 * through a FakeClient that records each privileged call and answers success only for the agent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.WindowsInstaller.Services;
using Xunit;

namespace WindowsInstaller.Tests
{
    /// <summary>Agent service checks through the service controller stand-in, and status changes through the privileged client.</summary>
    public class ServicesTests
    {
        private static readonly string ServicesFolder = Path.Combine(TestEnvironment.Root, "windows", "services");

        public ServicesTests()
        {
            // The service table of the stand-in: the agent service is a shell that records its process id, as
            // ServiceBase.Run does, and then waits.
            Directory.CreateDirectory(ServicesFolder);
            var pidFile = Path.Combine(ServicesFolder, "ObrotroTestAgent.pid");
            File.WriteAllText(Path.Combine(ServicesFolder, "services.json"),
                "[ { \"ServiceName\": \"ObrotroTestAgent\", \"Command\": \"/bin/sh\", \"Arguments\": \"-c \\\"echo $$ > '" + pidFile + "'; exec sleep 60\\\"\" }," +
                "  { \"ServiceName\": \"ObrotroTestLogger\", \"Command\": \"/bin/false\" } ]");
        }

        [Fact]
        public void EnsureServiceIsStarted_StartsAStoppedServiceAndWaitsForIt()
        {
            // The fake client is created with no answers, because only the service table is used
            // here.
            var manager = new AgentServicesManager(new TestLogContext(), FakeClient<IPrivilegedInstallOperationsCmdClient>.Create().Client, new TestSettings());
            var pidFile = Path.Combine(ServicesFolder, "ObrotroTestAgent.pid");
            try
            {
                Assert.True(manager.EnsureServiceIsStarted("ObrotroTestAgent"));
                Assert.True(File.Exists(pidFile));
                // Already running: nothing to start.
                Assert.True(manager.EnsureServiceIsStarted("ObrotroTestAgent"));
            }
            finally
            {
                // Kills the recorded process so sleep does not keep running for 60 seconds after
                // the test.
                if (File.Exists(pidFile) && int.TryParse(File.ReadAllText(pidFile).Trim(), out var pid))
                {
                    using (var process = Process.GetProcessById(pid))
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }
                File.Delete(pidFile);
            }
        }

        [Fact]
        public void EnsureServiceIsStarted_UnknownService_IsFalse()
        {
            var manager = new AgentServicesManager(new TestLogContext(), FakeClient<IPrivilegedInstallOperationsCmdClient>.Create().Client, new TestSettings());

            // A name missing from services.json gives false.
            Assert.False(manager.EnsureServiceIsStarted("ObrotroNoSuchService"));
        }

        [Fact]
        public void UpdateServicesStatus_AsksThePrivilegedServiceForInstalledServicesAndReturnsTheFailures()
        {
            var fake = FakeClient<IPrivilegedInstallOperationsCmdClient>.Create();
            // The fake answers UpdateServiceCommand with true only for the agent, comparing names
            // case-insensitively, so the logger's call reports failure.
            fake.Answers["UpdateServiceCommand"] = args => string.Equals(((ServiceModel)args[0]).ServiceName, "ObrotroTestAgent", StringComparison.OrdinalIgnoreCase);
            var manager = new AgentServicesManager(new TestLogContext(), fake.Client, new TestSettings());

            var failed = manager.UpdateServicesStatus(new List<AgentServiceInfo>
            {
                new AgentServiceInfo { ServiceName = "obrotrotestagent" },
                new AgentServiceInfo { ServiceName = "ObrotroTestLogger" },
                new AgentServiceInfo { ServiceName = "ObrotroNotInstalled" }
            }, ServiceStatusType.Stopped).ToList();

            // The service that is not installed is never sent; only the status changes, not the startup type.
            Assert.Equal(2, fake.Calls.Count);
            // The second recorded call is for ObrotroTestLogger, the second installed service in
            // the list.
            var model = (ServiceModel)fake.Calls[1].Args[0];
            Assert.Equal(ServiceStatusType.Stopped, model.ServiceStatus);
            Assert.Equal(ServiceStartupType.None, model.Startuptype);
            // The fourth argument of each call is a 60-second TimeSpan.
            Assert.Equal(TimeSpan.FromSeconds(60), fake.Calls[1].Args[3]);
            // Only the logger is returned, because the fake answered false for it and true for the
            // agent.
            Assert.Equal("ObrotroTestLogger", Assert.Single(failed).ServiceName);
        }
    }
}

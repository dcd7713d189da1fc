/*
 * Checks that the updater leaves the bundle alone while Windows servicing is busy and the agent
 * system reports pending updates. A DispatchProxy answers the privileged-command contract over the
 * AgentSystem named pipe from a table keyed by operation name, and records each call with its
 * arguments. The test then checks the recorded update query, the event-log message, that no
 * installer ran, and the retry counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;
using Xunit;

namespace AutoUpdater.Tests
{
    /// <summary>The updater asking the agent system (here a host of its privileged-command contract) about Windows updates.</summary>
    public class AgentSystemTests
    {
        /// <summary>Answers the privileged-command contract from a table of answers, keyed by operation, and records the calls.</summary>
        public class PrivilegedCmdProvider : DispatchProxy
        {
            /// <summary>
            /// Guarded by a lock because WCF may dispatch calls concurrently. It is read only after
            /// the host is closed.
            /// </summary>
            public List<(string Operation, object[] Args)> Calls { get; } = new List<(string, object[])>();

            /// <summary>
            /// Filled before the host opens and not locked. An operation with no entry gets null.
            /// </summary>
            public Dictionary<string, object> Answers { get; } = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                lock (Calls)
                {
                    Calls.Add((targetMethod.Name, args));
                }

                // Looks up by method name only, so every overload of an operation gets the same
                // answer.
                return Answers.TryGetValue(targetMethod.Name, out var answer) ? answer : null;
            }
        }

        [Fact]
        public void WhileWindowsUpdateInstallsUpdates_TheBundleIsLeftAlone()
        {
            using var agent = new AgentMachine();
            // The Windows Modules Installer is busy servicing: running and refusing to stop.
            agent.Machine.AddService("TrustedInstaller", running: true, canStop: false);
            var provider = DispatchProxy.Create<IPrivilegedCmdProvider, PrivilegedCmdProvider>();
            var agentSystem = (PrivilegedCmdProvider)(object)provider;
            // A single pending update, so its KB id is the only one in the expected event-log
            // message.
            agentSystem.Answers["GetWindowsUpdates"] = new List<WindowsUpdate> { new WindowsUpdate { KBArticleIDs = "5034441" } };
            var host = new ServiceHost(provider);
            // Required for ServiceHost over an existing instance; otherwise Open fails.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(IPrivilegedCmdProvider), new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new Uri("net.pipe://localhost/AgentSystem/PrivilegedCmd"));
            host.Open();
            // The host is closed even if the updater throws, freeing the fixed pipe address for
            // other tests.
            try
            {
                agent.RunUpdater(agent.Installer("new", 0), agent.Installer("backup", 0));
            }
            finally
            {
                host.Close();
            }

            Assert.Empty(agent.InstallerRuns);
            // Checks the exact search string the updater sent as the first argument.
            Assert.Contains(agentSystem.Calls, c => c.Operation == "GetWindowsUpdates" && (string)c.Args[0] == "IsInstalled=0 and IsHidden=0 and RebootRequired=0");
            Assert.Contains("Windows updates 5034441 are being installed. Skipping install.", TestMachine.EventLogMessages("AutoUpdater"));
            // The same counter value as after an unsigned installer, and one more than after a
            // successful upgrade.
            Assert.Equal(2, AgentMachine.RetryCount("AutoUpdaterRetryCount"));
        }
    }
}

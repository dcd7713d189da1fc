/*
 * Prepares the test process and supplies shared helpers. The assembly attribute turns off parallel
 * test runs, and a module initializer points the registry, pipe and state locations, through
 * environment variables, into a temporary folder unique to this run. TestEnvironment creates
 * subfolders and hosts one WCF service object on a named pipe. TestLogContext collects every log
 * line in a list that tests can inspect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Xunit;

// The tests host services on the agents' fixed net.pipe addresses and share the process-wide default proxy.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnPremise.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>Keeps the registry store and the pipe sockets of this test run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            // The first eight hex digits of a new Guid keep concurrent or repeated runs apart, for
            // example onpremise-tests-3f2a9c1b.
            Root = Path.Combine(Path.GetTempPath(), "onpremise-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Path.Combine(Root, "pipes"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(Root, "windows"));
            // The folder is deleted at process exit. Only IOException is swallowed, so a file
            // still in use does not break shutdown, but other failures still surface.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    Directory.Delete(Root, true);
                }
                catch (IOException)
                {
                }
            };
        }

        internal static string Root { get; private set; }

        internal static string NewFolder(string name)
        {
            // A six-hex-digit suffix lets several folders created with the same name coexist.
            var folder = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static ServiceHost Host<TContract>(object service, string address)
        {
            var host = new ServiceHost(service);
            // WCF only accepts a service object instance when the instance mode is Single, and
            // Open would fail otherwise; Find returns the ServiceBehaviorAttribute that
            // ServiceHost adds to the description.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(TContract), new NetNamedPipeBinding(), new Uri(address));
            // The host is opened before it is returned, so clients can connect at once; the caller
            // owns it and must close it.
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// One object serves as both the context and its logger, so every log call from the code under
    /// test ends up in Lines.
    /// </summary>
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
            // The lock guards the list against loggers writing from several threads at once.
            lock (Lines)
            {
                Lines.Add(message);
            }
        }

        /// <summary>
        /// Each format overload runs string.Format, so a format string whose placeholders do not
        /// match its arguments throws here.
        /// </summary>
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

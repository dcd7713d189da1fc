/*
 * Prepares the test process. [ModuleInitializer] runs before any test in the assembly and points
 * the registry store, the pipe sockets and the Windows state at subfolders of one random temp
 * folder, which is deleted at process exit. TestLogContext collects log messages in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace AgentFoundation.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>Keeps the registry store and the pipe sockets of this test run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            // The random suffix, e.g. "agentfoundation-tests-1a2b3c4d", keeps concurrent or
            // repeated runs from sharing state.
            var root = Path.Combine(Path.GetTempPath(), "agentfoundation-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_PIPE_ROOT", Path.Combine(root, "pipes"));
            // StubState.Folder reads this variable; without it, every run would share the fixed
            // "obrotro-windows" temp folder.
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(root, "windows"));
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    // The folder is deleted recursively, and an IOException is ignored so that a
                    // file still in use at exit does not fail the run.
                    Directory.Delete(root, true);
                }
                catch (IOException)
                {
                }
            };
        }
    }

    /// <summary>
    /// The same object serves as both the log context and the logger, since Log returns this.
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
            // Lines is also the lock object, so log calls from several threads do not corrupt the
            // list.
            lock (Lines)
            {
                Lines.Add(message);
            }
        }

        /// <summary>
        /// Each level formats its message and adds it to Lines without the level, e.g.
        /// Information("{0} up", "agent") adds "agent up".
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

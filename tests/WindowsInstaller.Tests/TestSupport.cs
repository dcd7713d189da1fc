/*
 * Sets up shared test helpers. A module initializer points two environment variables at a fresh
 * temporary folder when the test assembly loads, and deletes that folder on process exit.
 * TestLogContext is a log context that is also its own logger and keeps every message in memory.
 * TestSettings returns fixed values. FakeClient is a dispatch proxy that records calls on any
 * interface and answers them from delegates, one per method. Tests create a fake, fill Answers,
 * pass Client to the code under test, then inspect Calls or Lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.WindowsInstaller.Settings;

namespace WindowsInstaller.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// Set once by Initialize; the folder name takes the first 8 hex digits of a new GUID, so
        /// separate runs sharing one temp folder get separate roots.
        /// </summary>
        public static string Root { get; private set; }

        /// <summary>Keeps the registry store and the Windows stand-in state of this test run in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Root = Path.Combine(Path.GetTempPath(), "windowsinstaller-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // The variables are set when the assembly loads, so they are in place before any test
            // code reads them.
            Environment.SetEnvironmentVariable("OBROTRO_REGISTRY_ROOT", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR", Path.Combine(Root, "windows"));
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    // Cleanup is best effort: an IOException, such as a file still open, leaves
                    // the folder behind instead of failing process exit; other exception types are
                    // not caught.
                    Directory.Delete(Root, true);
                }
                catch (IOException)
                {
                }
            };
        }
    }

    /// <summary>
    /// Log returns this same object, and the transaction context is built around it, so every path
    /// of logging ends in Lines.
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
            // List<T> is not thread-safe, so writers lock it in case the code under test logs from
            // several threads.
            lock (Lines)
            {
                Lines.Add(message);
            }
        }

        /// <summary>
        /// Every level writes to the same list, so tests can match text but not severity; format
        /// overloads store finished text, e.g. ("{0} failed", "x") stores "x failed".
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

    /// <summary>No retries, so a failing privileged call fails at once.</summary>
    internal sealed class TestSettings : IWindowsInstallerSettings
    {
        public string EdgeServiceVersion => "1.0.0.0";
        public int WcfRetries => 0;
        public int WcfBaseDelaysInSecs => 0;
        public int MachineRestartInterval => 0;
    }

    /// <summary>
    /// An in-test implementation of a privileged client interface: records every call and answers from
    /// <see cref="Answers"/>, keyed by method name.
    /// </summary>
    public class FakeClient<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// Each call is appended in order with its method name and raw argument array, even a call
        /// that then throws NotSupportedException.
        /// </summary>
        public List<(string Method, object[] Args)> Calls { get; } = new List<(string, object[])>();
        /// <summary>
        /// Keyed only by method name, so overloads share one answer; the delegate gets the call's
        /// arguments, and its result must fit the interface method's return type.
        /// </summary>
        public Dictionary<string, Func<object[], object>> Answers { get; } = new Dictionary<string, Func<object[], object>>();

        /// <summary>
        /// DispatchProxy.Create builds a type that derives from FakeClient&lt;T&gt; and implements
        /// T; the cast goes through object because the compiler sees the two types as unrelated.
        /// </summary>
        public static FakeClient<T> Create() => (FakeClient<T>)(object)DispatchProxy.Create<T, FakeClient<T>>();

        /// <summary>
        /// The same object seen as T: hand this to the code under test, and keep the FakeClient
        /// reference to use Answers and Calls.
        /// </summary>
        public T Client => (T)(object)this;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add((targetMethod.Name, args));
            // A method with no answer throws NotSupportedException with its name, so an unexpected
            // call fails the test. An answer that throws passes its exception to the caller, as
            // the timeout test relies on.
            return Answers.TryGetValue(targetMethod.Name, out var answer)
                ? answer(args)
                : throw new NotSupportedException(targetMethod.Name);
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem
{
    /// <summary>
    /// Windows service that runs the agent system host. In console mode, failures go to the console instead of the
    /// event log.
    /// </summary>
    public class AgentSystemService : ServiceBase
    {
        /// <summary>
        /// The name under which the agent's services stop and start this one.
        /// </summary>
        public const string AgentServiceName = "ObrotroWorkspaceCloudAgentSystem";

        public const int ShutdownSeconds = 10;

        private IAgentSystemHost _host;

        private CancellationTokenSource _cancellationTokenSource;

        public AgentSystemService()
        {
            ServiceName = AgentServiceName;
            // A service process does not start in its executable's folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        public bool IsConsole { get; set; }

        internal void Start()
        {
            IsConsole = true;
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);

            _cancellationTokenSource = new CancellationTokenSource();
            _host = AgentSystemHost.Instance();
            _host.InitializeProperties(_cancellationTokenSource);

            Task.Run(() => _host.StartAsync(AgentSystemHost.AgentSystemMode.Normal))
                .ContinueWith(task =>
                {
                    WriteOutput(EventLogEntryType.Error, "Exception occurred during agent system startup: " + task.Exception?.Flatten());
                    // A nonzero exit code makes the service control manager treat this stop as a failure.
                    ExitCode = 1064;
                    Stop();
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        protected override void OnStop()
        {
            base.OnStop();
            RequestAdditionalTime((int)TimeSpan.FromSeconds(ShutdownSeconds).TotalMilliseconds);

            _cancellationTokenSource?.Cancel();
            _host?.Stop(TimeSpan.FromSeconds(ShutdownSeconds));
        }

        private void WriteOutput(EventLogEntryType entryType, string message)
        {
            if (IsConsole)
            {
                Console.WriteLine(message);
            }
            else
            {
                EventLog.WriteEntry(message, entryType);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The host owns the token source and disposes it.
                _host?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

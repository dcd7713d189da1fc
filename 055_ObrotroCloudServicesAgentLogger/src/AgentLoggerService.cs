/*
 * Hosts the agent logger either as a Windows service or, through Start, as a console process.
 * OnStart turns on console logging in console mode, creates a cancellation source and launches the
 * host on a background task without waiting for it. OnStop cancels that source, gives the host a
 * bounded time to stop, then turns console logging off. The IsConsole flag decides where failures
 * go: to standard error in a console, or to the event log otherwise, where a host failure also
 * stops the service.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentLogger.Core;

namespace Obrotro.CloudServices.AgentLogger
{
    /// <summary>
    ///     This class inherits from System.ServiceProcess.ServiceBase and runs as a windows service. It implements the default service methods such as the
    ///     OnStart, OnStop, Dispose etc.
    /// </summary>
    public class AgentLoggerService : ServiceBase
    {
        // The service itself
        public const string AgentServiceName = "Obrotro.CloudServices.AgentLogger";

        // We only have 10 seconds to stop things when the service is being shut down. If all stop calls don't happen within that time frame, the service will be
        // "killed".
        public const ulong ShutdownSeconds = 10;

        // The service logic
        private IAgentLoggerHost _agentLoggerHost;

        /// <summary>
        /// Created in each OnStart. Its token goes to the host and the background task. Cancelling
        /// it in OnStop also stops reporting of failures raised during shutdown.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private IContainer components;

        #region AgentLoggerService Hosting

        public AgentLoggerService()
        {
            // Runs before ServiceName is set below, so the placeholder name assigned there is
            // replaced by AgentServiceName.
            InitializeComponent();

            ServiceName = AgentServiceName;

            SerilogLogger.EventLogSourceName = AgentServiceName;
            // Ties relative file paths to the executable's folder instead of whatever directory
            // the process was started in.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // Max connections allowed on this sock endpoint.
            ServicePointManager.DefaultConnectionLimit = 100;
        }

        /// <summary>
        /// Must be set before OnStart runs, because it routes errors to the console instead of the
        /// event log.
        /// </summary>
        public bool IsConsole { get; set; }

        /// <summary>
        /// Console entry point that follows the same start path the service control manager would,
        /// with no arguments.
        /// </summary>
        internal void Start()
        {
            IsConsole = true;
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                base.OnStart(args);

                EnableLogging();

                _cancellationTokenSource = new CancellationTokenSource();

                // Runs the host in the background so that OnStart returns promptly. If the token
                // is already cancelled before the task starts, the host is never created.
                Task.Run(async () =>
                         {
                             try
                             {
                                 _agentLoggerHost = new AgentLoggerHost(_cancellationTokenSource.Token);
                                 await _agentLoggerHost.StartAsync();
                             }
                             catch (Exception ex) when (!_cancellationTokenSource.IsCancellationRequested)
                             {
                                 // In a console the process keeps running after a host failure; as
                                 // a service the failure is logged and the service stops itself.
                                 if (IsConsole)
                                 {
                                     Console.Error.WriteLine(ex);
                                 }
                                 else
                                 {
                                     EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
                                     Stop();
                                 }
                             }
                         },
                         _cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                // In console mode a start failure is not reported here.
                if (!IsConsole)
                {
                    EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
                }
            }
        }

        protected override void OnStop()
        {
            try
            {
                base.OnStop();

                // Uses the same ShutdownSeconds as the host's stop below: 10 seconds becomes 10000
                // milliseconds.
                RequestAdditionalTime((int)TimeSpan.FromSeconds(ShutdownSeconds).TotalMilliseconds);
                // Cancels before calling Stop so that both the host and the task's exception
                // filter see the shutdown.
                _cancellationTokenSource.Cancel();

                // Null if the background task has not yet created the host.
                _agentLoggerHost?.Stop(TimeSpan.FromSeconds(ShutdownSeconds));

                DisableLogging();
                if (!IsConsole)
                {
                    EventLog.WriteEntry("Service is stopped successfully");
                }
            }
            catch (Exception ex)
            {
                // Rethrown in a console so that the caller in Program can print it and set the
                // exit code.
                if (IsConsole)
                {
                    throw;
                }

                EventLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }

        private void EnableLogging()
        {
            if (IsConsole)
            {
                SerilogLogger.EnableConsoleLogging();
            }
        }

        private void DisableLogging()
        {
            // Called in both modes, not only after EnableLogging turned it on.
            SerilogLogger.DisableConsoleLogging();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationTokenSource?.Dispose();
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }

        #endregion
    }
}

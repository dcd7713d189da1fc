/*
 * Hosts the agent watchdog as a Windows service or, through Start, as a console process. OnStart
 * turns on console or event log logging according to IsConsole, creates the AgentWatchDogHost and
 * runs its StartAsync in the background. If that startup faults, the error is reported and the
 * service stops itself. OnStop cancels the shared start token, stops the host at once and turns
 * logging off. Dispose then releases the host and the token source.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.Core;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Utility;

namespace Obrotro.CloudServices.AgentWatchDog
{
  public class AgentWatchDogService : ServiceBase
  {
    public const string AgentServiceName = "Obrotro.CloudServices.AgentWatchDog";

    private AgentWatchDogHost _agent;

    private readonly CancellationTokenSource _cancelStart;

    private System.ComponentModel.IContainer components;

    private sealed class ConsoleTextFormatter : IEventTextFormatter
    {
      public void WriteEvent(EventEntry eventEntry, System.IO.TextWriter writer)
      {
        // Drops a fixed 82-character prefix from the formatted message; String.Remove throws
        // ArgumentOutOfRangeException when the message is shorter than that.
        writer.WriteLine(eventEntry.FormattedMessage.Remove(0, 82));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the service should print to the console or to the event log.
    /// </summary>
    public bool IsConsole { get; set; }

    public AgentWatchDogMode AgentWatchDogMode { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AgentWatchDogService" /> class.
    /// </summary>
    public AgentWatchDogService()
    {
      InitializeComponent();
      // Must come after InitializeComponent, which sets the name to "Service1"; the logger's event
      // log source reuses the same name.
      ServiceName = AgentServiceName;
      SerilogLogger.EventLogSourceName = AgentServiceName;
      this.AgentWatchDogMode = AgentWatchDogMode.Normal;
      this._cancelStart = new CancellationTokenSource();
      // Process-wide setting that raises the concurrent connection limit per endpoint to 100 for
      // ServicePoints created afterwards.
      ServicePointManager.DefaultConnectionLimit = 100;
    }

    /// <summary>
    /// Console entry used by Program: it sets IsConsole so that logging and errors go to the
    /// console, then calls OnStart directly without the service control manager.
    /// </summary>
    internal void Start()
    {
      IsConsole = true;
      OnStart(null);
    }

    /// <summary>
    /// Start.
    /// </summary>
    protected override void OnStart(string[] args)
    {
      base.OnStart(args);
      EnableLogging();

      this._agent = new AgentWatchDogHost(this._cancelStart.Token, null);
      // StartAsync runs without blocking OnStart. The continuation options let the continuation
      // run only when the task faulted, and a fault that contains a TaskCanceledException is
      // treated as a cancellation and ignored.
      Task.Run(() => _agent.StartAsync(AgentWatchDogMode))
          .ContinueWith((task) =>
          {
            var taskException = task.Exception;

            if (taskException == null || taskException.InnerExceptions.Any(e => e is TaskCanceledException))
              return;

            WriteOutput(EventLogEntryType.Error,
                "Exception occurred during agent watchdog startup: {0}", taskException.Flatten());
            // A non-zero exit code is set before Stop so that the service control manager reports
            // the failed start.
            this.ExitCode = 1064;
            this.Stop();
          }
          , TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>
    /// Stop.
    /// </summary>
    protected override void OnStop()
    {
      base.OnStop();
      // Asks the service control manager for 10,000 ms more before it treats the stop as hung.
      RequestAdditionalTime(10000);

      // Cancelling first signals any start still in progress, through the token given to the host,
      // before the host itself is stopped; _agent is null if OnStart never ran.
      this._cancelStart.Cancel();

      //agent should be always stopped fast
      this._agent?.Stop(TimeSpan.Zero);
      DisableLogging();
    }

    /// <summary>
    /// The console path uses composite formatting directly, while the event log path formats first
    /// because WriteEntry takes a finished string.
    /// </summary>
    private void WriteOutput(EventLogEntryType entryType, string message, params object[] args)
    {
      if (this.IsConsole)
        Console.WriteLine(message, args);
      else
        EventLog.WriteEntry(string.Format(message, args), entryType);
    }

    private void EnableLogging()
    {
      if (this.IsConsole)
        SerilogLogger.EnableConsoleLogging();
      else
        SerilogLogger.EnableEventLogging();
    }

    /// <summary>
    /// Both sinks are disabled whichever one EnableLogging turned on.
    /// </summary>
    private void DisableLogging()
    {
      SerilogLogger.DisableConsoleLogging();
      SerilogLogger.DisableEventLogging();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
        this._agent?.Dispose();
        this._cancelStart.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ServiceName = "Service1";
    }
  }
}

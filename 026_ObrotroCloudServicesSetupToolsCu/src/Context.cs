namespace Obrotro.CloudServices.SetupTools.CustomActions
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Reflection;
  using Obrotro.CloudServices.SetupTools.Common;

  public class Context : CustomActions.Interfaces.IContext
  {
    /// <summary>
    /// Factory method for creating a <see cref="Context" /> instance.
    /// </summary>
    /// <returns>A <see cref="Context" /> instance that represents the current session.</returns>
    public static Context Create(CommandLine commandLine)
    {
      return new Context(commandLine);
    }

    /// <summary>
    ///   Gets the log.
    /// </summary>
    public CustomActions.Interfaces.ILog Log { get; }

    /// <summary>
    ///   Gets a value from the session's property array. If the property does not exist, an empty string will be returned.
    /// </summary>
    /// <param name="propertyName">The name of the property to be retrieved.</param>
    /// <returns>A value, if it exists, otherwise empty string</returns>
    public string GetProperty(string propertyName)
    {
      // Lookup uses the command line dictionary, so property names are case-insensitive and absent
      // ones yield an empty string.
      Properties.TryGetValue(propertyName, out var propertyValue);
      return propertyValue ?? string.Empty;
    }

    /// <summary>
    ///   Gets the requested action.
    /// </summary>
    public string Action { get; }

    /// <summary>
    ///   Gets the log path.
    /// </summary>
    public string LogPath { get; }

    /// <summary>
    ///   Gets or sets the exit code for Main.
    /// </summary>
    public int ExitCode { get; set; }

    /// <summary>
    ///   Executes the action.
    /// </summary>
    public void Execute()
    {
      try
      {
        Log.Write(LogEntryType.Information, "Executing context...");

        // "Null" runs nothing, leaving the exit code at 0; this can exercise the command line and
        // log setup alone.
        if (this.Action.Equals("Null", StringComparison.OrdinalIgnoreCase))
        {
          return;
        }

        SystemInformation.Debug(this.Action);
        SystemInformation.DebugRemote(this.Action);
        SystemInformation.DebugRemoteQuiet(this.Action);

        // Creating and running the action may throw; the exception is logged below and rethrown so
        // Main can map it to an exit code.
        ActionBase.Invoke(this);

        Log.Write(LogEntryType.Information, "Context execution completed successfully.");
        Log.Write(LogEntryType.Information, "Context exit code: {0}", this.ExitCode);
      }
      catch (Exception ex)
      {
        this.Log.Write(LogEntryType.Error, "Context execution failed: {0}", ex.ToString());

        // allow the exception to bubble out to the caller so they can perform additonal logging and handling.
        throw;
      }
    }

    /// <summary>
    /// Initializes a new instance of <see cref="Context" />.
    /// </summary>
    /// <param name="commandLine">The command line.</param>
    public Context(CommandLine commandLine)
    {
      this.Properties = commandLine.Parameters;

      // The indexer throws if the key is absent, so this constructor assumes a command line that
      // passed validation.
      this.Action = this.Properties["Action"];
      this.LogPath = this.Properties["LogPath"];

      // Creating the log truncates the file at LogPath, so each run starts with a fresh log before
      // the header is written.
      this.Log = new Log(this.LogPath);

      this.WriteLogHeader();
    }

        #region Private Members

        /// <summary>
        /// Contains the session properties.
        /// </summary>
        private IDictionary<string, string> Properties { get; }

        /// <summary>
        /// Writes the session property list to the log file.
        /// </summary>
        private void WriteLogHeader()
        {
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.Log.Write(LogEntryType.Information, "Obrotro Cloud™ Connector Custom Actions");
            this.Log.Write(LogEntryType.Information, "Version: {0}", info.FileVersion);
            this.Log.Write(LogEntryType.Information, "FrameworkVersion: {0}", Environment.Version);
            this.Log.Write(LogEntryType.Information, "OSVersion: {0}", Environment.OSVersion.VersionString);
            this.Log.Write(LogEntryType.Information, "Is64BitOperatingSystem: {0}", Environment.Is64BitOperatingSystem);
            this.Log.Write(LogEntryType.Information, "Is64BitProcess: {0}", Environment.Is64BitProcess);
            this.Log.Write(LogEntryType.Information, "ProcessId: {0}", Process.GetCurrentProcess().Id);

            // Every command line property, including any secret passed as an argument, is written
            // to the log at verbose level in key order.
            foreach (var data in this.Properties.OrderBy(x => x.Key, StringComparer.OrdinalIgnoreCase))
            {
                this.Log.Write(LogEntryType.Verbose, "Property: {0}={1}", data.Key, data.Value);
            }
        }

        #endregion
    }
}

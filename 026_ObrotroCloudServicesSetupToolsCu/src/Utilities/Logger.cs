/*
 * Adapts the file Log to the logging library's ILogger and ILogContext interfaces, so components
 * that expect those write entries into the same log file. Each level maps to the matching
 * LogEntryType, with Critical written as Error.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Utilities
{
  using LogEntryType = Common.LogEntryType;

  internal class Logger : ILogger, ILogContext
  {
    private readonly Log _log;

    public Logger(Log log)
    {
      _log = log;
    }

    /// <summary>
    /// The context's logger is this same object.
    /// </summary>
    public ILogger Log => this;

    #region Inheritance : ILogger
    public void Verbose(string format, params object[] args) { _log.Write(LogEntryType.Verbose, format, args); }
    public void Verbose(string message) { _log.Write(LogEntryType.Verbose, message); }

    public void Information(string format, params object[] args) { _log.Write(LogEntryType.Information, format, args); }
    public void Information(string message) { _log.Write(LogEntryType.Information, message); }

    public void Warning(string format, params object[] args) { _log.Write(LogEntryType.Warning, format, args); }
    public void Warning(string message) { _log.Write(LogEntryType.Warning, message); }

    public void Error(string format, params object[] args) { _log.Write(LogEntryType.Error, format, args); }
    public void Error(string message) { _log.Write(LogEntryType.Error, message); }

    /// <summary>
    /// Critical messages are recorded with the Error entry type.
    /// </summary>
    public void Critical(string format, params object[] args) { _log.Write(LogEntryType.Error, format, args); }
    public void Critical(string message) { _log.Write(LogEntryType.Error, message); }

    /// <summary>
    /// No transaction context is provided; callers receive null.
    /// </summary>
    public ITransactionContext Transaction => null;
    #endregion
  }
}

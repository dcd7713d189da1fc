/*
 * Writes the custom-action log to a file, emptying or creating it at construction, and exposes the
 * base class writer through ILog.
 */
using System;
using System.IO;
using Obrotro.CloudServices.SetupTools.Common;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

namespace Obrotro.CloudServices.SetupTools.CustomActions
{
  public sealed class Log : FileBasedLogBase, ILog
  {
    public Log(string logPath)
    {
      try
      {
        // A path that cannot be written makes construction fail after logging the error, so no Log
        // exists for an unusable file.
        File.WriteAllText(logPath, string.Empty);
        this.LogPath = logPath;
      }
      catch (Exception ex)
      {
        this.Write(LogEntryType.Error, "The log file cannot be accessed: {0}", logPath);
        this.Write(LogEntryType.Error, ex.ToString());
        throw;
      }
    }
    void ILog.Write(LogEntryType entryType, string format, object[] args)
    {
      this.Write(entryType, format, args);
    }
  }
}

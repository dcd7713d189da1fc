using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Obrotro.CloudServices.SetupTools.Common
{
    /// <summary>
    /// Appends one line per entry to the file at LogPath: local time, kind and message. Until LogPath is set,
    /// entries go to the trace listeners instead.
    /// </summary>
    public abstract class FileBasedLogBase
    {
        private readonly object _sync = new object();

        public string LogPath { get; protected set; }

        /// <summary>
        /// The message is formatted only when args are given, so a plain message may contain braces.
        /// </summary>
        public void Write(LogEntryType entryType, string format, params object[] args)
        {
            var message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            var kind = entryType == LogEntryType.None ? string.Empty
                : entryType == LogEntryType.Information ? "[Information] "
                : "[" + entryType + "] ";
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + kind + message;

            if (string.IsNullOrEmpty(LogPath))
            {
                Trace.WriteLine(line);
                return;
            }

            lock (_sync)
            {
                using (var stream = new FileStream(LogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream))
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}

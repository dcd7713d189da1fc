/*
 * Logger that writes to a file path checked at construction, with the writing itself done by the
 * inherited Write method. The constructor checks that the directory exists and that the path names
 * a file before storing LogPath. On either failure it reports the problem through Error and
 * rethrows, so no logger object is ever returned for an invalid path. Each public method maps to
 * an entry type. Debug and Error keep their own types, while None, Information and Verbose all
 * write LogEntryType.None.
 */
using System;
using Obrotro.CloudServices.SetupTools.Common;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    public sealed class FileBasedLog : FileBasedLogBase, ILogger
    {
        public FileBasedLog(string logPath)
        {

            try
            {
                // A bare file name such as "app.log" gives an empty directory name, which
                // Directory.Exists treats as missing, so it throws here.
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(logPath)))
                {
                    throw new Exception("Directory not found");
                }

                // A path ending in a separator, such as "C:\logs\", has an empty file name and is
                // rejected.
                if (String.IsNullOrEmpty(System.IO.Path.GetFileName(logPath)))
                {
                    throw new Exception("Invalid filename");
                }
                LogPath = logPath;
            }
            catch (Exception e)
            {
                Error("The log file cannot be accessed: " + logPath, logPath);
                Error(e.ToString());
                // A bare throw rethrows the original exception with its stack trace intact after
                // the two error entries are written.
                throw;
            }
        }


        public void Debug(string format, params object[] args)
        {
            Write(LogEntryType.Debug, format, args);
        }

        public void Debug(string message)
        {
            Write(LogEntryType.Debug, message);
        }

        public void Error(string format, params object[] args)
        {
            Write(LogEntryType.Error, format, args);
        }

        public void Error(string message)
        {
            Write(LogEntryType.Error, message);
        }

        public void None(string format, params object[] args)
        {
            Write(LogEntryType.None, format, args);
        }

        public void None(string message)
        {
            Write(LogEntryType.None, message);
        }

        /// <summary>
        /// Information writes the None entry type rather than a type of its own.
        /// </summary>
        public void Information(string format, params object[] args)
        {
            Write(LogEntryType.None, format, args);
        }

        public void Information(string message)
        {
            Write(LogEntryType.None, message);
        }

        /// <summary>
        /// Verbose also writes LogEntryType.None, so it cannot be told apart from Information or
        /// None in the entries it writes.
        /// </summary>
        public void Verbose(string format, params object[] args)
        {
            Write(LogEntryType.None, format, args);
        }

        public void Verbose(string message)
        {
            Write(LogEntryType.None, message);
        }
    }
}

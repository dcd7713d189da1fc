/*
 * Routes informational messages, exceptions and formatted entries to a Log through WriteCore,
 * which calls String.Format only when arguments are present, so a message with literal braces and
 * no arguments is written unchanged.
 */
using System;
using Obrotro.CloudServices.SetupTools.Common;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Provides a number of convenience methods for writing to a log.
    /// </summary>
    public static class ConfigurationLogExtensions
    {
        public static void Write(this Log log, string message)
        {
            WriteCore(log, LogEntryType.Information, message);
        }

        public static void Write(this Log log, Exception exception)
        {
            // The exception's full ToString text, including its stack trace, is logged as an Error
            // entry.
            WriteCore(log, LogEntryType.Error, exception.ToString());
        }

        public static void Write(this Log log, LogEntryType entryType, string format, params object[] args)
        {
            WriteCore(log, entryType, format, args);
        }

        private static void WriteCore(Log log, LogEntryType entryType, string format, params object[] args)
        {
            // Only format the message when arguments were supplied.

            if (args == null || args.Length == 0)
            {
                log.Write(entryType, format);
                return;
            }

            // String.Format throws FormatException when the format names a missing index, such as
            // "{1}" with one argument.
            log.Write(entryType, String.Format(format, args));
        }
    }
}

/*
 * Sends log lines to a .NET EventSource. Each of the three ILogger methods formats its message
 * with its arguments and writes one event whose id and level match the method: info as 1, warning
 * as 2 and error as 3. Formatting uses the invariant culture, and a bad format string never makes
 * a write throw.
 */
using System;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Logging
{
    /// <summary>
    /// Default logger of the kernels: writes each line, formatted with its arguments, to the
    /// "Obrotro-CloudServices-SignalBusGalnozo" event source.
    /// </summary>
    public sealed class EventSourceLogger : ILogger
    {
        public void WriteInfo(string message, params object[] args) => GalnozoEventSource.Log.Info(Format(message, args));

        public void WriteWarning(string message, params object[] args) => GalnozoEventSource.Log.Warning(Format(message, args));

        public void WriteError(string message, params object[] args) => GalnozoEventSource.Log.Error(Format(message, args));

        private static string Format(string message, object[] args)
        {
            // With no arguments the message goes out as it is, so braces in it are never read as
            // placeholders; a null message becomes an empty string.
            if (args == null || args.Length == 0)
            {
                return message ?? string.Empty;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, message ?? string.Empty, args);
            }
            catch (FormatException)
            {
                // A message whose placeholders don't fit the arguments, e.g. "x {1}" with one
                // argument "a", gives "x {1} a": the raw message, a space, then the arguments
                // joined by commas.
                return message + " " + string.Join(", ", args.Select(a => a?.ToString()));
            }
        }

        [EventSource(Name = "Obrotro-CloudServices-SignalBusGalnozo")]
        private sealed class GalnozoEventSource : EventSource
        {
            /// <summary>
            /// The one instance that every EventSourceLogger writes through.
            /// </summary>
            public static readonly GalnozoEventSource Log = new GalnozoEventSource();

            [Event(1, Level = EventLevel.Informational)]
            public void Info(string message) => WriteEvent(1, message);

            [Event(2, Level = EventLevel.Warning)]
            public void Warning(string message) => WriteEvent(2, message);

            [Event(3, Level = EventLevel.Error)]
            public void Error(string message) => WriteEvent(3, message);
        }
    }
}

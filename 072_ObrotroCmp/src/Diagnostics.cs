/*
 * Formats diagnostic messages and writes them to a TraceSource named after the library. Every
 * public helper funnels into Trace with a fixed event type and event id, and Trace prefixes the
 * message with the calling type and method name. Formatting reuses one StringBuilder per thread,
 * so tracing from several threads never shares a buffer.
 */
namespace Obrotro.Cmp
{
    using Obrotro.Cmp.Interop;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Text;

    internal static class Diagnostics
    {
        internal const int CmpComErrorId = 2;
        internal const int DebugTraceId = 1;
        internal const int DefaultTraceId = 0;
        internal const int InternalErrorId = 3;
        internal const int NotSupportedByClientId = 4;
        private const string SourceName = "Obrotro.Cmp";
        /// <summary>
        /// ThreadStatic fields get no per-thread initializer, so the Builder getter creates each
        /// thread's instance lazily.
        /// </summary>
        [ThreadStatic]
        private static StringBuilder TlsBuilder;

        static Diagnostics()
        {
            Source = new TraceSource(SourceName);
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed from builds
        /// without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void Debug(MethodBase source, string formatString, params object[] args)
        {
            Trace(TraceEventType.Verbose, 1, source, formatString, args);
        }

        /// <summary>
        /// Four exception types that bad format strings, null members or a disposed listener can
        /// raise are swallowed so tracing cannot break the caller; the message is then simply
        /// dropped.
        /// </summary>
        internal static void Trace(TraceEventType eventType, int eventId, MethodBase source, string formatString, params object[] args)
        {
            StringBuilder builder = Builder;
            try
            {
                // The builder is reused by later calls on this thread, so leftover text must be
                // cleared first.
                builder.Remove(0, builder.Length);
                if (source != null)
                {
                    builder.Append(source.ReflectedType.Name);
                    string name = source.Name;
                    // Constructor names start with a dot, so for example Device with .ctor gives
                    // "Device.ctor" rather than "Device..ctor".
                    if ((name.Length > 0) && (name[0] != '.'))
                    {
                        builder.Append('.');
                    }
                    builder.Append(name);
                }
                builder.Append(" : ");
                builder.AppendFormat(CultureInfo.InvariantCulture, formatString, args);
                string message = builder.ToString();
                Source.TraceEvent(eventType, eventId, message);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (FormatException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        internal static void TraceCmpComError(MethodBase source, string description, int error)
        {
            // Known error codes are logged with the enum member name followed by the raw number;
            // others with the number alone.
            if (Enum.IsDefined(typeof(CMP_ERROR_ID), error))
            {
                CMP_ERROR_ID cmp_error_id = (CMP_ERROR_ID) error;
                Trace(TraceEventType.Error, 2, source, "Call Context: {0} Result={1} ({2})", new object[] { description, cmp_error_id, error });
            }
            else
            {
                Trace(TraceEventType.Error, 2, source, "Call Context: {0} Result={1}", new object[] { description, error });
            }
        }

        internal static void TraceException(MethodBase source, Exception ex)
        {
            // ToString includes the exception type, message and stack trace.
            Trace(TraceEventType.Error, 3, source, "Exception: {0}", new object[] { ex.ToString() });
        }

        internal static void TraceInfo(MethodBase source, string formatString, params object[] args)
        {
            Trace(TraceEventType.Information, 0, source, formatString, args);
        }

        internal static void TraceInternalError(MethodBase source, string formatString, params object[] args)
        {
            Trace(TraceEventType.Error, 3, source, formatString, args);
        }

        internal static void TraceNotSupported(MethodBase source, string message)
        {
            Trace(TraceEventType.Warning, 4, source, message, new object[0]);
        }

        private static StringBuilder Builder
        {
            get
            {
                if (TlsBuilder == null)
                {
                    TlsBuilder = new StringBuilder();
                }
                return TlsBuilder;
            }
        }

        private static TraceSource Source;
    }
}

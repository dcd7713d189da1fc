using System;
using System.Globalization;
using System.Linq;

namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// A log message that is safe to write as it is. A format string is only accepted when it is interned (a literal);
    /// otherwise the message is replaced. Typical CLR values are converted to their readable string.
    /// </summary>
    public sealed class SafeLog : ISafeLog
    {
        internal const string UnsafeMessage = "<Removed unsafe log string>";

        /// <summary>
        /// Only an interned format is kept. Literals pass; strings built at run time become
        /// UnsafeMessage unless an equal string was already interned. IsInterned throws on a null
        /// format.
        /// </summary>
        public SafeLog(string format, params ISafeLog[] safeLogs)
        {
            if (string.IsInterned(format) == null)
            {
                Message = UnsafeMessage;
            }
            else
            {
                var args = safeLogs.Select(p => p.Message).Cast<object>().ToArray();
                // Without arguments the format is returned as is, so "{0}" stays literal; with
                // arguments a null Message formats as empty.
                Message = args.Length > 0 ? string.Format(format, args) : format;
            }
        }

        public SafeLog()
        {
            Message = string.Empty;
        }

        public SafeLog(Exception exception, bool onlyMessage = true)
        {
            // onlyMessage gives type and message only; otherwise ToString, which adds stack traces
            // and inner exceptions.
            Message = onlyMessage
                ? "ExceptionType=" + exception.GetType().Name + " ExceptionMessage=" + exception.Message
                : exception.ToString();
        }

        // Overloads for some common types, to help with newer code that's passing structured data.
        // For other types use the strongly typed ISafeLog implementations

        public SafeLog(DateTime d)
        {
            Message = d.ToRoundTripDateString() ?? "";
        }

        public SafeLog(DateTimeOffset d)
        {
            Message = d.ToRoundTripDateString() ?? "";
        }

        public SafeLog(TimeSpan t)
        {
            Message = string.Format("{0}", t);
        }

        public SafeLog(Guid g)
        {
            Message = string.Format("{0}", g);
        }

        public SafeLog(Type type)
        {
            Message = type.Name ?? "";
        }

        public SafeLog(char c)
        {
            Message = string.Format("{0}", c);
        }

        public SafeLog(int i)
        {
            Message = string.Format("{0}", i);
        }

        public SafeLog(byte b)
        {
            Message = string.Format("{0}", b);
        }

        public SafeLog(long l)
        {
            Message = string.Format("{0}", l);
        }

        public SafeLog(ulong u)
        {
            Message = string.Format("{0}", u);
        }

        public SafeLog(double d)
        {
            // Invariant culture, so 1.5 is always "1.5" whatever the thread culture.
            Message = d.ToString(CultureInfo.InvariantCulture) ?? "";
        }

        public string Message { get; }
    }
}

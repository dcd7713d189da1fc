/*
 * Gives the assembly one shared Trace built from the nested module type, whose attribute supplies
 * the module name and identifier. The two helpers forward errors and messages to that trace.
 */
using Obrotro.Diagnostics;

namespace Obrotro.Common.Commands
{

#pragma warning disable 1591

    internal static class LocalTrace
    {
        private static readonly Trace _traceInstance = new Trace(typeof(LocalTraceModule));
        public static Trace Instance { get { return _traceInstance; } }

        public static void TraceError(string s)
        {
            _traceInstance.TraceErr(s);
        }

        public static void TraceInformation(string s)
        {
            _traceInstance.TraceMsg(s);
        }

        [TracingModule("Obrotro_CommonCommands", "13DF1014-1FDB-46f3-9A8B-0300E42510FF")]
        private sealed class LocalTraceModule : TraceModule
        {
        }
    }
#pragma warning restore 1591
}

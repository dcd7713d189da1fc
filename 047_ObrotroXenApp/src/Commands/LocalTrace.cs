/*
 * Wraps one shared Trace created from the nested LocalTraceModule, whose attribute supplies the
 * module name and identifier. TraceError and TraceInformation forward plain messages to it, and
 * Instance exposes it for formatted calls.
 */
using Obrotro.Diagnostics;

namespace Obrotro.XenApp.Commands
{
    internal static class LocalTrace
    {
        private static readonly Trace _traceInstance = new Trace(typeof(LocalTraceModule));

        public static Trace Instance
        {
            get { return _traceInstance; }
        }

        public static void TraceError(string s)
        {
            _traceInstance.TraceErr(s);
        }

        public static void TraceInformation(string s)
        {
            _traceInstance.TraceMsg(s);
        }

        [TracingModuleAttribute("Obrotro_XenAppCommands", "7A245D0B-8E7F-4170-87CA-5DE6753A064C")]
        sealed class LocalTraceModule : TraceModule
        {
            public LocalTraceModule()
            {
            }
        }
    }
}

/*
 * Gives the assembly one shared Trace, created once from the nested module type and its
 * TracingModule attribute; TraceError and TraceInformation forward single messages to its TraceErr
 * and TraceMsg.
 */
namespace Obrotro.XenApp.Core
{
    using Obrotro.Diagnostics;

    internal static class LocalTrace
    {
        [TracingModule("Obrotro_AppDeliveryCore", "7D19287B-7428-4D49-904B-45640F575E84")]
        private sealed class LocalTraceModule : TraceModule { }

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
    }
}

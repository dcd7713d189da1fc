/*
 * Holds one shared trace object for the service, built from the nested module type, and sends
 * error and information messages to it.
 */
namespace Obrotro.XenApp.Service
{
    static class LocalTrace
    {
        public static Diagnostics.Trace Instance
        {
            get
            {
                return _traceInstance;
            }
        }

        public static void TraceError(string s)
        {
            _traceInstance.TraceErr(s);
        }

        public static void TraceInformation(string s)
        {
            _traceInstance.TraceMsg(s);
        }

        /// <summary>
        /// Built once, before the class is first used; the nested type passed in carries the
        /// tracing module attribute.
        /// </summary>
        private static readonly Diagnostics.Trace _traceInstance = new Diagnostics.Trace(typeof(LocalTraceModule));

        /// <summary>
        /// Tracing module for XenAppPowerShell.
        /// </summary>
        [Diagnostics.TracingModuleAttribute("Obrotro_XenAppCommandsService", "D60D24AF-F73F-4990-A02E-80D10AB4C514")]
        private sealed class LocalTraceModule : Diagnostics.TraceModule
        {
        }
    }
}

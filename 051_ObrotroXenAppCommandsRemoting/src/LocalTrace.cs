/*
 * Provides one static Trace, built once from a private empty module type and returned by Instance
 * within this assembly.
 */
using Obrotro.Diagnostics;

namespace Obrotro.XenApp.Commands.Remoting
{
    internal static class LocalTrace
    {
        private static readonly Trace _traceInstance = new Trace(typeof(LocalTraceModule));
        public static Trace Instance { get { return _traceInstance; } }

        /// <summary>
        /// The module class has no members, so this attribute's name and identifier are all that
        /// set it apart.
        /// </summary>
        [TracingModule("Obrotro_XenAppCommandsRemotingService", "BEA9817B-4736-4d23-B161-A212598E5CFE")]
        private sealed class LocalTraceModule : TraceModule
        {
        }
    };
}

/*
 * Declares the trace operations that take a server name: running a script that writes a log file,
 * listing trace sessions and providers, and starting, stopping or changing the state of a trace
 * session.
 */
namespace Obrotro.Common.Commands
{
    using CdfSvcLib;

    internal interface ICdfService
    {
        int RunScript(string server, string scriptFilePath, string logFilePath);

        void EnumerateTraceSessions(string server, out _TRACE_SESSIONS pTraceSessions);

        void GetServerTraceProviders(string server, out _TRACE_PROVIDERS pTraceProviders);

        void StartTraceSession(string server, ref _TRACE_SESSION pSessionSettings, ref _TRACE_PROVIDERS pTraceProviders);

        /// <summary>
        /// Stopping takes an int compression flag and returns the stopped session's details through
        /// the out parameter.
        /// </summary>
        void StopTraceSession(string server, int hSession, int bLogFileCompress, _TRACE_SESSION_STATE StopState, out _TRACE_SESSION pTraceSession);

        void SetTraceSessionState(string server, int hSession, _TRACE_SESSION_STATE State);
    }
}

namespace Obrotro.Common.Commands.Data
{
    using System;

    /// <summary>
    /// A trace session on a server, as the trace service reports it; Handle identifies it to the
    /// service, and LogFilePath is the log file on the server that Copy-CtxTraceLog fetches.
    /// </summary>
    public class CtxTraceSession
    {
        public string ServerName { get; set; }

        public int Handle { get; set; }

        public TraceSessionState State { get; set; }

        public string LogFilePath { get; set; }

        public override string ToString()
        {
            return ServerName;
        }
    }

    /// <summary>
    /// State of a trace session; the values are those of the service's _TRACE_SESSION_STATE.
    /// </summary>
    public enum TraceSessionState
    {
        Started = 0,
        Stopped = 1,
        PendingCopy = 2
    }

    /// <summary>
    /// A trace provider registered on a server; Start-CtxTraceSession sends it by GUID, or by name
    /// when it has no GUID.
    /// </summary>
    public class CtxTraceProvider
    {
        public CtxTraceProvider(string providerName, string guid)
        {
            ProviderName = providerName;
            Guid = guid;
        }

        public string ProviderName { get; private set; }

        public string Guid { get; private set; }

        public override string ToString()
        {
            return ProviderName;
        }
    }

    /// <summary>
    /// The kinds of data a trace session collects, ORed into each provider's flag.
    /// </summary>
    [Flags]
    public enum TraceDataTypes
    {
        Events = 0x1,
        LogFiles = 0x2,
        Profiles = 0x4,
        Registry = 0x8
    }

    /// <summary>
    /// The level a provider traces at; the values are the event tracing levels.
    /// </summary>
    public enum TraceDataLevels
    {
        Critical = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Verbose = 5
    }
}

/*
 * Starts a new trace session on each target server for the given trace providers.
 * ProcessRecordInternal first fills in defaults: the local machine, a MaxLogFileSize of 50 and the
 * Info level. It rejects a server that already has a session unless Force is set. StartSession
 * then has MarshalGuidToProviders pack the providers into an unmanaged array, calls the shared
 * cdfService, and frees the array in a finally block. Level must be defaulted before marshalling
 * because MarshalGuidToProviders reads Level.Value. One CtxTraceSession, holding the handle and
 * log path that the service returned, is written for each started server.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.Management.Automation;
    using CdfSvcLib;
    using Obrotro.Common.Commands.Data;

    [CmdletAttribute(VerbsLifecycle.Start, "CtxTraceSession",
        SupportsShouldProcess = true), XAOutputType(typeof(Obrotro.Common.Commands.Data.CtxTraceSession))]
    public class StartTrace : DiagnosticCmdBase
    {
        [ParameterAttribute(Position = 1, ValueFromPipelineByPropertyName = true),
        ValidateNotNullOrEmpty()]
        public string[] ServerName
        {
            get;
            set;
        }

        [ParameterAttribute(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true,
            ParameterSetName = "ByTraceProvider"), ValidateNotNullOrEmpty()]
        public CtxTraceProvider[] TraceProviders
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter CircularLogFile
        {
            get;
            set;
        }

        /// <summary>
        /// A value of 0 (the int default when the parameter is not given) is replaced with 50
        /// before use.
        /// </summary>
        [ParameterAttribute]
        public int MaxLogFileSize
        {
            get;
            set;
        }

        /// <summary>
        /// The values are OR'd together by GetDataType; null selects Events, LogFiles, Profiles and
        /// Registry.
        /// </summary>
        [ParameterAttribute]
        public TraceDataTypes[] DataType
        {
            get;
            set;
        }

        /// <summary>
        /// This is nullable so that an unset level can be detected and defaulted to Info.
        /// </summary>
        [ParameterAttribute]
        public TraceDataLevels? Level
        {
            get;
            set;
        }

        /// <summary>
        /// When set, an existing session is not an error; its pending-copy state is cleared and a
        /// new session is started.
        /// </summary>
        [ParameterAttribute]
        public SwitchParameter Force
        {
            get;
            set;
        }


        /// <summary>
        /// Builds one contiguous CoTaskMem block of _TRACE_PROVIDER structs. The caller owns the
        /// buffer and must release it with FreeTraceProviders. If allocation fails, the result has
        /// a count of 0.
        /// </summary>
        private _TRACE_PROVIDERS MarshalGuidToProviders(CtxTraceProvider[] ProviderGuids)
        {
            _TRACE_PROVIDERS traceProviders;
            IntPtr buffer = IntPtr.Zero;

            traceProviders = new _TRACE_PROVIDERS();
            traceProviders.numOfProviders = 0;

            // This is a byte count: three providers need three times the struct size.
            int cchSize = ProviderGuids.Length *
                System.Runtime.InteropServices.Marshal.SizeOf(typeof(_TRACE_PROVIDER));

            try
            {
                buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cchSize);

            }
            catch (OutOfMemoryException)
            {
                return traceProviders;
            }

            long walk = buffer.ToInt64();

            int dataType = GetDataType();

            foreach (CtxTraceProvider provider in ProviderGuids)
            {
                _TRACE_PROVIDER traceProvider = new _TRACE_PROVIDER();
                // A provider is sent either by GUID or by name, never both. The GUID wins when
                // present; otherwise the name is sent with an empty GUID.
                if (string.IsNullOrEmpty(provider.Guid))
                {
                    traceProvider.ProviderName = provider.ProviderName;
                    traceProvider.Guid = "";
                }
                else
                {
                    traceProvider.ProviderName = "";
                    traceProvider.Guid = provider.Guid;
                }
                // Every provider in the session gets the same data-type flags and level.
                traceProvider.Flag = dataType;
                traceProvider.Level = (int)Level.Value;

                // fDeleteOld is false because the buffer is freshly allocated and holds no earlier
                // struct.
                System.Runtime.InteropServices.Marshal.StructureToPtr((object)traceProvider, (IntPtr)walk, false);
                walk += System.Runtime.InteropServices.Marshal.SizeOf(typeof(_TRACE_PROVIDER));
            }

            // The count is set only after every struct has been written into the buffer.
            traceProviders.numOfProviders = ProviderGuids.GetLength(0);
            traceProviders.Providers = buffer;

            return traceProviders;
        }

        private int GetDataType()
        {
            int dt = 0;

            // For example, DataType {Events, Registry} yields only those two flags OR'd together.
            if (DataType == null)
                dt = (int)(TraceDataTypes.Events | TraceDataTypes.LogFiles | TraceDataTypes.Profiles | TraceDataTypes.Registry);
            else
                foreach (TraceDataTypes t in DataType)
                {
                    dt |= (int)t;
                }

            return dt;
        }

        private CtxTraceSession StartSession(String serverName, bool SequentialFile, int MaxLogFileSize)
        {
            _TRACE_SESSION session;
            session = new _TRACE_SESSION();

            session.hCDFSession = 0;
            session.LogFilePath = "";
            session.NumKBytesWritten = 0;
            session.SessionName = "CDF_TraceSession";

            if (SequentialFile)
                session.LogFileMode = _LOGFILE_MODE.FILE_MODE_SEQUENTIAL;
            else
                session.LogFileMode = _LOGFILE_MODE.FILE_MODE_CIRCULAR;

            session.MaxLogFileSize = MaxLogFileSize;
            session.SettingFileNameInfoOnly = "FileNameInfo";

            _TRACE_PROVIDERS Providers = MarshalGuidToProviders(TraceProviders);

            // A count of zero means the allocation failed. No session is started, and the null
            // result makes ProcessRecordInternal write nothing for this server.
            if (Providers.numOfProviders == 0)
            {
                return null;
            }

            CtxTraceSession traceSession = new CtxTraceSession();

            try
            {
                // The session is passed by ref so that the service can fill in hCDFSession and
                // LogFilePath, which are copied out next.
                cdfService.StartTraceSession(serverName, ref session, ref Providers);

                traceSession.Handle = session.hCDFSession;
                traceSession.LogFilePath = session.LogFilePath;
                traceSession.ServerName = serverName;


            }
            catch (Exception e)
            {
                ThrowTerminatingError(new ErrorRecord(e, "StartSession", ErrorCategory.InvalidOperation, serverName));
            }
            finally
            {
                // The provider buffer is freed whether the service call succeeded or threw.
                FreeTraceProviders(Providers);
            }

            return traceSession;
        }

        protected override void ProcessRecordInternal()
        {
            if (ServerName == null)
            {
                ServerName = new[] { Environment.MachineName };
            }

            if (MaxLogFileSize == 0)
            {
                MaxLogFileSize = 50;
            }

            if (!Level.HasValue)
            {
                Level = TraceDataLevels.Info;
            }

            CtxTraceSession session;

            foreach (var server in ServerName)
            {
                // A non-null result means the server already has a session.
                session = GetServerSession(server);
                if (session != null)
                {
                    if (Force.ToBool())
                    {
                        // Force only clears a pending copy; the existing session is not stopped
                        // before the new one starts.
                        ClearCopyPendingState(server);
                    }
                    else
                    {
                        // This ends the whole command, so no later server gets a session.
                        ThrowTerminatingError(
                            new ErrorRecord(new InvalidOperationException(
                                LocalizedStrings.ServerSessionIsActive(server)),
                                "GetServerSession", ErrorCategory.InvalidOperation, ServerName));
                    }
                }

                // CircularLogFile is inverted because StartSession's flag selects sequential mode.
                session = StartSession(server, !CircularLogFile.ToBool(), MaxLogFileSize);
                if (session != null)
                {
                    WriteObject(session);
                }
            }
        }
    }
}

/*
 * Forwards trace-session calls to a COM object created on the named server, and runs scripts
 * through CScript.exe. GetFastCallCdf activates the class on that server, then sets the proxy's
 * security blanket to NT authentication with packet privacy and impersonation before handing the
 * object back. Each of the five trace-session methods gets a new proxy, makes one call and then
 * releases it, so no connection or state is kept between calls. RunScript starts a hidden process,
 * blocks until it exits and returns its exit code.
 */
using System;
using System.Runtime.InteropServices;
using CdfSvcLib;

namespace Obrotro.Common.Commands
{
    internal class CdfServiceProxy : ICdfService
    {
        /// <summary>
        /// The blanket is set before the object is returned, so every call made through it uses
        /// encryption and allows impersonation. The serverName value goes straight to
        /// Type.GetTypeFromCLSID, and the class is activated on that machine.
        /// </summary>
        private static IFastCallCdf GetFastCallCdf(string serverName)
        {
            const int EOAC_NONE = 0;
            const int RPC_C_AUTHN_WINNT = 10;
            const int RPC_C_AUTHZ_NONE = 0;
            const int RPC_C_AUTHN_LEVEL_PKT_PRIVACY = 6;
            const int RPC_C_IMP_LEVEL_IMPERSONATE = 3;
            IntPtr COLE_DEFAULT_AUTHINFO = new IntPtr(-1);

            Type clsid = typeof(FastCallCdfClass);
            Guid objectClass = clsid.GUID;
            object theInterfaceInstance = Activator.CreateInstance(Type.GetTypeFromCLSID(objectClass, serverName, true));
            // GetComInterfaceForObject returns a reference-counted pointer that is used only to
            // set the blanket. It is released right after CoSetProxyBlanket, whatever the result,
            // so a failed call does not leak it.
            IntPtr thisNativeInterface = Marshal.GetComInterfaceForObject(theInterfaceInstance, typeof(IFastCallCdf));
            if (thisNativeInterface == IntPtr.Zero)
                throw new InvalidOperationException("can't get COM interface for object");

            int hr = NativeMethods.CoSetProxyBlanket(thisNativeInterface,
                         RPC_C_AUTHN_WINNT,      // Use NT
                         RPC_C_AUTHZ_NONE,       // authorization type = NONE (NT does not support Kerberos type auth.)
                         COLE_DEFAULT_AUTHINFO,  // use default identity, any other value causes API failure
                         RPC_C_AUTHN_LEVEL_PKT_PRIVACY,        // encrypt the whole call (mainly for parameters protection)
                         RPC_C_IMP_LEVEL_IMPERSONATE,          // can impersonate as client
                         IntPtr.Zero,
                         EOAC_NONE);

            Marshal.Release(thisNativeInterface);
            // A negative HRESULT means failure, and ThrowExceptionForHR turns it into the matching
            // managed exception.
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            return (IFastCallCdf)theInterfaceInstance;
        }

        #region ICdfService Members

        public void EnumerateTraceSessions(string server, out _TRACE_SESSIONS pTraceSessions)
        {
            // The server argument chooses where the object is activated, and a new proxy is built
            // for every call.
            IFastCallCdf svc = GetFastCallCdf(server);
            svc.EnumerateTraceSessions(out pTraceSessions);
            Marshal.ReleaseComObject(svc); // Avoid CCW leaks
        }

        public void GetServerTraceProviders(string server, out _TRACE_PROVIDERS pTraceProviders)
        {
            IFastCallCdf svc = GetFastCallCdf(server);
            svc.GetServerTraceProviders(out pTraceProviders);
            Marshal.ReleaseComObject(svc); // Avoid CCW leaks
        }

        public void StartTraceSession(string server, ref _TRACE_SESSION pSessionSettings, ref _TRACE_PROVIDERS pTraceProviders)
        {
            IFastCallCdf svc = GetFastCallCdf(server);
            svc.StartTraceSession(ref pSessionSettings, ref pTraceProviders);
            Marshal.ReleaseComObject(svc); // Avoid CCW leaks
        }

        public void StopTraceSession(string server, int hSession, int bLogFileCompress, _TRACE_SESSION_STATE StopState, out _TRACE_SESSION pTraceSession)
        {
            IFastCallCdf svc = GetFastCallCdf(server);
            svc.StopTraceSession(hSession, bLogFileCompress, StopState, out pTraceSession);
            Marshal.ReleaseComObject(svc); // Avoid CCW leaks
        }

        public void SetTraceSessionState(string server, int hSession, _TRACE_SESSION_STATE State)
        {
            IFastCallCdf svc = GetFastCallCdf(server);
            svc.SetTraceSessionState(hSession, State);
            Marshal.ReleaseComObject(svc); // Avoid CCW leaks
        }

        public int RunScript(string server, string scriptFilePath, string logFilePath)
        {
            // Create and start cscript.exe process
            string cliPath = "CScript.exe";
            // //Nologo hides the CScript banner and //B runs it in batch mode. The server is
            // quoted only when it is non-empty. For example, script C:\s.vbs, server SRV1 and log
            // C:\l.txt give "C:\s.vbs" //Nologo //B "SRV1" "C:\l.txt". With an empty or null
            // server, the log path becomes the script's first argument.
            string cliArguments = QuoteArgument(scriptFilePath) + " //Nologo //B "
                + (String.IsNullOrEmpty(server) ? server : QuoteArgument(server)) + " " + QuoteArgument(logFilePath);

            System.Diagnostics.Process p = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo();
            pi.FileName = cliPath;
            pi.Arguments = cliArguments;
            pi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            p.StartInfo = pi;
            p.Start();

            // WaitForExit has no timeout, so this call blocks for as long as the script runs.
            // ExitCode is read only after the process has exited.
            p.WaitForExit();
            return p.ExitCode;
        }

        #endregion

        /// <summary>
        /// Embedded quotes are removed rather than escaped, so a"b becomes "ab". A null value
        /// becomes a pair of empty quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Quotes inside a value would end the argument early
            return "\"" + (value ?? String.Empty).Replace("\"", String.Empty) + "\"";
        }
    }
}

using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Lists the printers mapped in sessions, addressed by server and session id.
    /// </summary>
    internal class SessionPrinterModel : TraceModel<XASessionPrinter>
    {
        public SessionPrinterModel(string msg)
            : base(msg)
        { }
        public GetSessionPrinterResults GetSessionPrinterResults
        { get { return new GetSessionPrinterResults { Printers = Items, ErrorItems = Handler.Errors }; } }

        internal void GetSessionPrintersByServer(string server, int id)
        {
            uint hostId = ServerConverter.ResolveHostId(server, Handler);
            if (hostId == 0) return;
            // The per-host session id is turned into a session guid, which the printer query takes
            // instead of the numeric id.
            string guid = SessionConverter.SessionIdToGuid(hostId, id, Handler);
            if (guid == null) return;

            SessionPrinterInfo[] ss;
            if (!Handler.CheckImaError(Interop.ImaInterop.Sessions.GetSessionPrinterInfo((HostId)hostId, guid, out ss),
                LocalizedStrings.ErrorGettingSessionPrinters, "GetSessionPrinterInfo", hostId)) return;

            foreach (var s in ss) Add(ToXASessionPrinter(s));
        }

        internal void GetSessionPrintersByObject(XASession[] sessions)
        {
            foreach (var s in sessions)
            {
                // Sessions without an id are only traced, not recorded as errors, so they do not
                // appear in ErrorItems.
                int id = -1;
                if (!s.SessionId.HasValue)
                    LocalTrace.TraceError("Failed to parse session Id");
                else
                {
                    id = s.SessionId ?? -1;
                    GetSessionPrintersByServer(s.ServerName, id);
                }
            }
        }

        private static XASessionPrinter ToXASessionPrinter(SessionPrinterInfo p)
        {
            return new XASessionPrinter
            {
                PrinterName = p.Name,
                DriverName = p.DriverName
            };
        }
    }
}

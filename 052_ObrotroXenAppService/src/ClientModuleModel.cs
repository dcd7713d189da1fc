/*
 * Collects the client modules loaded in sessions. GetClientModulesByServer finds one session by
 * server name and id among that server's basic sessions and wraps it in an XASession for
 * GetClientModulesByObject. That method groups sessions by server name, resolves each server's
 * host id once, reads each session's detailed info and adds one XAClientModule per module.
 * Failures are recorded on Handler and skip only that server or session. GetClientModuleResults
 * returns the collected items together with the handler's errors.
 */
using System.Collections.Generic;
using System.Linq;

using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class ClientModuleModel : TraceModel<XAClientModule>
    {
        public ClientModuleModel(string msg)
            : base(msg)
        { }

        public GetClientModuleResults GetClientModuleResults
        {
            get
            { return new GetClientModuleResults { Modules = Items, ErrorItems = Handler.Errors }; }
        }

        internal void GetClientModulesByServer(string server, int id)
        {
            uint hostId = ServerConverter.ResolveHostId(server, Handler);
            if (hostId == 0) return;

            BasicSessionInfo[] sessions;
            if (!Handler.CheckImaError(Interop.ImaInterop.Sessions.EnumServerBasicSessions(new HostId(hostId), out sessions),
                LocalizedStrings.ErrorEnumeratingServerSessions, "EnumServerBasicSessions", hostId)) return;

            // The session id is cast to int to compare with id, and only the first match is used.
            var session = sessions.Where(s => (int)s.SessionId == id).FirstOrDefault();
            if (session == null)
            {
                // An absent session is reported as entry-not-found with the requested id, and
                // nothing is added.
                Handler.AddError(LocalizedStrings.ErrorReadingClientModulesForSession(id), "EnumServerBasicSessions", ImaUtil.ImaResultEntryNotFound, id);
                return;
            }

            GetClientModulesByObject(new XASession[] {
                new XASession
                    {
                        ServerName = server,
                        SessionId = id,
                        ClientName = session.ClientName,
                        AccountName = session.UserName
                    }
                });
        }

        internal void GetClientModulesByObject(XASession[] sessions)
        {
            var dict = new Dictionary<string, List<XASession>>();
            foreach (var ss in sessions)
            {
                // The dictionary's default comparer is ordinal and case-sensitive, so names that
                // differ only in case form separate groups and are resolved separately.
                if (!dict.ContainsKey(ss.ServerName))
                    dict.Add(ss.ServerName, new List<XASession>());
                dict[ss.ServerName].Add(ss);
            }

            foreach (var list in dict.Values)
            {
                // Every list holds at least one session, because a list is created only when its
                // first session is added.
                var server = list[0].ServerName;
                var hostId = ServerConverter.ResolveHostId(server, Handler);
                if (hostId != 0)
                {
                    foreach (var cs in list)
                    {
                        // Each session must carry an id, because Value throws on an empty one.
                        var id = (uint)cs.SessionId.Value;
                        DetailedSessionInfo session = SessionConverter.GetDetailedSessionInfo(hostId, id, Handler);
                        // A null detail record skips only this session, and the rest of the
                        // server's sessions are still read.
                        if (session == null) continue;
                        foreach (var m in session.Modules)
                            Add(ToXAClientModule(m));
                    }
                }
            }
        }

        private static XAClientModule ToXAClientModule(ModuleInfo m)
        {
            return new XAClientModule
            {
                FileName = m.FileName,
                FileSize = (int)m.FileSize,
                FileVersion = m.FileVersion,
                FileLastModifiedDate = ImaUtil.JavaTimeToLocalTime(m.FileDate)
            };
        }
    }
}

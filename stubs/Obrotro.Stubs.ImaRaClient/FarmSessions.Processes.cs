// Stand-in for what runs in the sessions of the XenApp farm's servers: the processes of each
// session (its log-on process, the session shell and the application or desktop it was started
// for) and the modules of the client it connected from (see FarmSessions.cs), and the calls of the
// server subsystem (IMFSrv) that the session process and session connect jobs make: the processes
// of a server, their details, ending one, and connecting a session to another client. Declared as
// 044's IMFSrv declares them; the process list goes back in the layout that 041's ImaProcessList
// reads (which it cannot write).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmServers
    {
        [EventHandler(142, Routing = EventRouting.Explicit)]
        IMAResult AdminToolGetMinProcessInfo(HostId hostId, out ImaProcessMinimum[] procs);

        [EventHandler(44, Routing = EventRouting.Explicit)]
        IMAResult EnumerateProcess(HostId hostId, bool all, uint sessionId, out uint[] processIds);

        [EventHandler(688, Routing = EventRouting.Explicit)]
        IMAResult GetProcessInformation2(HostId hostId, uint sessionId, IList<uint> procIds, out ProcessTable procs);

        [EventHandler(690, Routing = EventRouting.Explicit)]
        IMAResult KillProcess2(HostId hostId, uint processId, uint sessionId);

        [EventHandler(50, Routing = EventRouting.Explicit)]
        IMAResult ConnectSession(HostId hostId, uint targetSessionId, uint sourceSessionId, string userName, string clientName, byte[] pwd, bool wait);
    }

    internal sealed partial class ServerService
    {
        /// <summary>The processes of the server the request reached, with their sessions and states.</summary>
        public IMAResult AdminToolGetMinProcessInfo(HostId hostId, out ImaProcessMinimum[] procs)
        {
            procs = this.farm.Sessions.ProcessesOn(ImaFarm.ServingHost).Select(p => new ImaProcessMinimum
            {
                SessionId = p.Session.SessionId,
                State = p.State,
                ProcessId = p.Process.UniqueProcessId,
                ImageName = p.Process.ImageName,
                UserName = p.Session.UserName,
            }).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The ids of all processes of the server, or of one of its sessions.</summary>
        public IMAResult EnumerateProcess(HostId hostId, bool all, uint sessionId, out uint[] processIds)
        {
            processIds = this.farm.Sessions.ProcessesOn(ImaFarm.ServingHost)
                .Where(p => all || p.Session.SessionId == sessionId).Select(p => p.Process.UniqueProcessId).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The details of the processes named (all of them when sessionId is not one session's).</summary>
        public IMAResult GetProcessInformation2(HostId hostId, uint sessionId, IList<uint> procIds, out ProcessTable procs)
        {
            procs = new ProcessTable
            {
                Processes = this.farm.Sessions.ProcessesOn(ImaFarm.ServingHost)
                    .Where(p => (sessionId == UInt32.MaxValue || p.Session.SessionId == sessionId) && procIds.Contains(p.Process.UniqueProcessId))
                    .Select(p => p.Process).ToArray(),
            };
            return IMAResult.Success;
        }

        public IMAResult KillProcess2(HostId hostId, uint processId, uint sessionId)
        {
            return this.farm.Sessions.EndProcess(ImaFarm.ServingHost, processId, sessionId) ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        public IMAResult ConnectSession(HostId hostId, uint targetSessionId, uint sourceSessionId, string userName, string clientName, byte[] pwd, bool wait)
        {
            return this.farm.Sessions.Connect(ImaFarm.ServingHost, targetSessionId, sourceSessionId, userName, clientName);
        }
    }

    internal sealed partial class SessionService
    {
        /// <summary>The processes of each session, in the order they started.</summary>
        private readonly Dictionary<BasicSessionInfo, List<SessionProcess>> processes = new Dictionary<BasicSessionInfo, List<SessionProcess>>();
        private uint nextProcessId = 1000;

        /// <summary>The processes of the sessions of a server.</summary>
        internal SessionProcess[] ProcessesOn(FarmHost host)
        {
            lock (this.sessions)
                return this.sessions.Where(s => s.HostId.Value == host.Id).SelectMany(s => this.processes[s]).ToArray();
        }

        internal bool EndProcess(FarmHost host, uint processId, uint sessionId)
        {
            lock (this.sessions)
            {
                BasicSessionInfo session = Find(host, sessionId);
                return session != null && this.processes[session].RemoveAll(p => p.Process.UniqueProcessId == processId) > 0;
            }
        }

        /// <summary>
        /// Connects the user's session to another client: it is active again, on that client, and
        /// the session the request came from (when it is another session of the server) is
        /// disconnected. The farm's accounts carry no password here, so none is checked.
        /// </summary>
        internal IMAResult Connect(FarmHost host, uint targetSessionId, uint sourceSessionId, string userName, string clientName)
        {
            lock (this.sessions)
            {
                BasicSessionInfo target = Find(host, targetSessionId);
                if (target == null)
                    return IMAResult.EntryNotFound;
                if (!String.Equals(target.UserName, userName, StringComparison.OrdinalIgnoreCase))
                    return IMAResult.AccessDenied;
                BasicSessionInfo source = Find(host, sourceSessionId);
                long now = DateTime.UtcNow.ToFileTimeUtc();
                if (source != null && source != target)
                {
                    source.SessionState = ImaUtil.ImaSessionStateDisconnected;
                    source.DisconnectTime = now;
                }
                target.SessionState = ImaUtil.ImaSessionStateActive;
                target.ClientName = clientName;
                target.ConnectTime = now;
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// What a new session runs (the program of the application it was started for, else the
        /// desktop), and the modules of the client it connected from.
        /// </summary>
        private void StartSession(BasicSessionInfo session)
        {
            DateTime logOn = DateTime.FromFileTimeUtc(session.LogonTime);
            List<SessionProcess> started = new List<SessionProcess>();
            uint parent = 0;
            PublishedApplication app = this.farm.Service<CommonApplicationService>(SubSystemId.Application).Applications.ByBrowserName(session.LaunchedBrowserName);
            string program = app == null ? "explorer.exe" : app.Details.App5.DefaultInitialProgram.Split('\\').Last();
            foreach (string image in new[] { "winlogon.exe", "wfshell.exe", program })
            {
                uint id = this.nextProcessId += 4;
                long cpu = id * 5000L;
                started.Add(new SessionProcess
                {
                    Session = session,
                    ParentId = parent,
                    State = parent == 0 ? "wait" : "run",
                    Process = new ImaProcess
                    {
                        UniqueProcessId = id,
                        SessionId = session.SessionId,
                        ImageName = image,
                        BasePriority = 8,
                        CreateTime = JavaTime(logOn.AddSeconds(started.Count).ToFileTimeUtc()),
                        KernelTime = JavaTime(cpu * 10000),
                        UserTime = JavaTime(cpu * 30000),
                        WorkingSetSize = id * 9000u,
                        PeakWorkingSetSize = id * 12000u,
                        VirtualSize = id * 60000u,
                        PeakVirtualSize = id * 70000u,
                        PageFaultCount = id * 3u,
                        PagefileUsage = id * 4000u,
                        PrivatePageCount = id * 4000u,
                        QuotaPagedPoolUsage = id * 100u,
                        QuotaPeakPagedPoolUsage = id * 120u,
                        QuotaPeakNonPagedPoolUsage = id * 10u,
                    },
                });
                parent = id;
            }
            this.processes[session] = started;
            this.clients[session].Modules = new[] { "wfica32.exe", "wfcrun32.exe", "vdtw30n.dll" }.Select((name, i) => new ModuleInfo
            {
                Version = 1,
                FileName = name,
                FileVersion = this.clients[session].ClientVersion,
                FileSize = (uint)(250000 + 10000 * i),
                FileDate = JavaTime(new DateTime(2025, 11, 3, 12, 0, 0, DateTimeKind.Utc).ToFileTimeUtc()),
            }).ToArray();
        }

        /// <summary>The processes of a session as its details list them.</summary>
        private void WithProcesses(DetailedSessionInfo details, BasicSessionInfo session)
        {
            details.ProcessIds = this.processes[session].Select(p => p.Process.UniqueProcessId).ToArray();
            details.Processes = this.processes[session].Select(p => new SessionProcessInfo
            {
                ProcessId = p.Process.UniqueProcessId,
                ProcessName = p.Process.ImageName,
                ParentId = p.ParentId,
            }).ToArray();
        }

        /// <summary>
        /// A time as the farm sends it: a FILETIME (or a span in its units) taken to milliseconds
        /// from 1970, which 041's ImaUtil.JavaTimeToBaseTime turns back.
        /// </summary>
        private static ulong JavaTime(long fileTime)
        {
            return (ulong)(fileTime / 10000 - 11644473600000L);
        }
    }

    /// <summary>A process of a session: its details, its parent and its state.</summary>
    internal sealed class SessionProcess
    {
        public BasicSessionInfo Session;
        public uint ParentId;
        public string State;
        public ImaProcess Process;
    }

    /// <summary>Processes as 041's ImaProcessList reads them: count, a second word, the records.</summary>
    internal sealed class ProcessTable : ICustomMarshalledType
    {
        public ImaProcess[] Processes { get; set; }

        public void Marshal(MessageWriter writer)
        {
            writer.Write(Processes.Length);
            writer.Write(0);
            foreach (ImaProcess process in Processes)
                writer.Write(process);
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Builds per-process records for one server by joining several IMA reads: minimal process info, a
 * list of process ids, detailed process info and the server's basic session list. The process ids
 * come from one session's detailed information when a session id is given, or from a whole-server
 * enumeration otherwise. Every interop result passes through Handler.CheckImaError, and the first
 * failure ends the call without adding anything. Stopping processes reuses the minimal process
 * info to find each process's session before killing it. Results and collected errors are read
 * back through GetSessionProcessResults.
 */
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.IMA.SubSystems;
using Obrotro.XenApp.Commands;
using System;
using System.Linq;
namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Collects XASessionProcess items in the inherited Items list while Handler gathers errors;
    /// callers fill it through the Get and Stop methods and then read the results property.
    /// </summary>
    internal class SessionProcessModel : TraceModel<XASessionProcess>
    {
        public SessionProcessModel(string msg)
            : base(msg)
        {
        }
        /// <summary>
        /// Builds a fresh result object on each read from the current Items and Handler.Errors, so
        /// it reflects every call made on this model so far.
        /// </summary>
        public GetSessionProcessResults GetSessionProcessResults
        {
            get
            {
                return new GetSessionProcessResults
                {
                    Processes = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }
        internal void GetSessionProcesssByServer(string server, int? sessionId, int[] ids)
        {
            // A uid of 0 means the server name did not resolve, and nothing is read for it.
            var serverUid = ServerConverter.ResolveHostId(server, Handler);
            if (serverUid == 0)
            {
                return;
            }
            ImaProcessMinimum[] pmin;
            // pmin supplies each process's session id, image name and state, and a process missing
            // from it is skipped later.
            if (!Handler.CheckImaError(ImaInterop.MFSrv.AdminToolGetMinProcessInfo(new HostId(serverUid), out pmin),
                LocalizedStrings.ErrorReadingProcessesForServer(server), "AdminToolGetMinProcessInfo", server))
            {
                return;
            }
            // ssi stays null in whole-server mode and is read again in the loop only when
            // sessionId is set, where it supplies parent ids.
            DetailedSessionInfo ssi = null;
            UInt32[] pids = null;
            if (sessionId != null)
            {
                if (!Handler.CheckImaError(ImaInterop.Sessions.GetDetailedSessionInformationWithExtendedData(new HostId(serverUid), (uint)sessionId,
                    out ssi), LocalizedStrings.ErrorEnumeratingServerSessions, "GetDetailedSessionInformationWithExtendedData", serverUid))
                {
                    return;
                }
                // In session mode only the processes the session reports are fetched and listed.
                pids = ssi.ProcessIds;
            }
            else
            {
                if (!Handler.CheckImaError(ImaInterop.MFSrv.EnumerateProcess(new HostId(serverUid), true, 0, out pids),
                    LocalizedStrings.ErrorReadingProcessesForServer(server), "EnumerateProcess", server))
                {
                    return;
                }
            }
            ImaProcessList ilist;
            // idlist is both the request for detailed info and the order in which results are
            // added.
            var idlist = pids.ToList();
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetProcessInformation2(
                new HostId(serverUid), UInt32.MaxValue, idlist, out ilist), LocalizedStrings.ErrorReadingProcessesForServer(server), "GetProcessInformation2", server))
            {
                return;
            }
            // The CPU total covers every process returned here, before the session and id filters,
            // so each percentage is a share of that whole set.
            var totalCpu = GetTotalCpu(ilist.Process);
            BasicSessionInfo[] bsi;
            if (!Handler.CheckImaError(ImaInterop.Sessions.EnumServerBasicSessions(new HostId(serverUid), out bsi),
                LocalizedStrings.ErrorEnumeratingServerSessions, "EnumServerBasicSessions", serverUid))
            {
                return;
            }
            // A process is added only when it appears in both pmin and ilist and passes the
            // session and id filters; other ids are dropped without an error.
            foreach (var id in idlist)
            {
                var min = pmin.Where(m => m.ProcessId == id).FirstOrDefault();
                if (min != null)
                {
                    var proc = ilist.Process.Where(x => x.UniqueProcessId == id).FirstOrDefault();
                    if (proc != null)
                    {
                        // In session mode this drops any process whose minimal info names a
                        // different session.
                        if (sessionId == null || sessionId == min.SessionId)
                        {
                            // A null ids array accepts every process; otherwise the uint id is
                            // cast to int and matched against the array.
                            if (ids == null || ids.Contains((int)id))
                            {
                                // ba is null when no basic session matches, and the account name
                                // is then left unset.
                                var ba = bsi.Where(s => s.SessionId == min.SessionId).FirstOrDefault();
                                uint? pid = null;
                                if (sessionId != null)
                                {
                                    // FirstOrDefault on the uint parent ids yields 0 when the
                                    // process is missing from ssi.Processes, so pid becomes 0
                                    // rather than null; in whole-server mode pid stays null.
                                    pid = ssi.Processes.Where(s => s.ProcessId == id).Select(s => s.ParentId).
                                        FirstOrDefault();
                                }
                                Add(ToXASessionProcess(server, min, proc, ba, pid, totalCpu));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ids 0 and 4 are left out of the total. For example, three processes with CPU values 5,
        /// 10 and 5, one of them id 4, give a total of 10.
        /// </summary>
        private static double GetTotalCpu(ImaProcess[] imaProcess)
        {
            var total = 0D;
            foreach (var process in imaProcess)
            {
                if (process.UniqueProcessId != 0 && process.UniqueProcessId != 4)
                {
                    total += GetSessionCpu(process);
                }
            }
            return total;
        }

        /// <summary>
        /// Adds kernel and user time after JavaTimeToBaseTime and divides by 10000, so 30000 and
        /// 20000 give 5; if either converted time is negative the process counts as 0.
        /// </summary>
        private static double GetSessionCpu(ImaProcess proc)
        {
            var kt = ImaUtil.JavaTimeToBaseTime(proc.KernelTime);
            var ut = ImaUtil.JavaTimeToBaseTime(proc.UserTime);
            if (kt < 0L || ut < 0L)
            {
                return 0;
            }
            return (kt + ut) / 10000;

        }

        /// <summary>
        /// Each session triggers a full set of server reads, with no process id filter.
        /// </summary>
        internal void GetSessionProcesssByObject(XASession[] sessions)
        {
            foreach (var session in sessions)
            {
                GetSessionProcesssByServer(session.ServerName, session.SessionId, null);
            }
        }

        /// <summary>
        /// Kills each listed process on the server, taking its session id from the minimal process
        /// info. An id missing from that info records an entry-not-found error and moves on. A
        /// failed kill is recorded by CheckImaError, but the loop still continues with the next id.
        /// </summary>
        internal void StopSessionProcesssByServer(string server, int[] processId)
        {
            var serverUid = ServerConverter.ResolveHostId(server, Handler);
            if (serverUid == 0)
            {
                return;
            }
            ImaProcessMinimum[] pmin;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.AdminToolGetMinProcessInfo(new HostId(serverUid), out pmin),
                LocalizedStrings.ErrorReadingProcessesForServer(server), "AdminToolGetMinProcessInfo", server))
            {
                return;
            }
            foreach (var id in processId)
            {
                var min = pmin.Where(p => p.ProcessId == (uint)id).FirstOrDefault();
                if (min == null)
                {
                    Handler.AddError(LocalizedStrings.ErrorStoppingProcess(id), "AdminToolGetMinProcessInfo",
                        ImaUtil.ImaResultEntryNotFound, id);
                    continue;
                }
                Handler.CheckImaError(ImaInterop.MFSrv.KillProcess2(new HostId(serverUid), (uint)id, min.SessionId),
                    LocalizedStrings.ErrorStoppingProcess(id), "KillProcess2", id);
            }
        }
        /// <summary>
        /// Each process makes its own server call, so the minimal process info is read again for
        /// every process, even when several share a server.
        /// </summary>
        internal void StopSessionProcesssByObject(XASessionProcess[] procs)
        {
            foreach (var proc in procs)
            {
                StopSessionProcesssByServer(proc.ServerName, new int[] { proc.ProcessId });
            }
        }

        /// <summary>
        /// Copies one joined process into an XASessionProcess; s may be null, and parentId is null
        /// in whole-server mode.
        /// </summary>
        private static XASessionProcess ToXASessionProcess(string server, ImaProcessMinimum m, ImaProcess p,
            BasicSessionInfo s, uint? parentId, double totalCpu)
        {
            var result = new XASessionProcess();
            result.ProcessId = (int)m.ProcessId;
            result.ProcessName = m.ImageName;
            result.ServerName = server;
            result.SessionId = (int)m.SessionId;
            result.State = ToState(m.State);
            if (s != null)
            {
                // The account shows as domain backslash user, or as the user name alone when the
                // domain is null or empty.
                result.AccountDisplayName = string.IsNullOrEmpty(s.DomainName) ? s.UserName : s.DomainName + "\\" + s.UserName;
            }
            result.BasePriority = (int)p.BasePriority;
            // Ids 0 and 4 get no creation, kernel or user time and no CPU share, matching their
            // exclusion from the CPU total.
            if (result.ProcessId != 0 && result.ProcessId != 4)
            {
                result.CreationTime = ImaUtil.JavaTimeToUniversalTime(p.CreateTime, true);
                result.KernelTime = (int)(ImaUtil.JavaTimeToBaseTime(p.KernelTime) / 10000L);
                result.UserTime = (int)(ImaUtil.JavaTimeToBaseTime(p.UserTime) / 10000L);
                // The share is rounded to two decimals: a process worth 5 out of a total of 20
                // gives 25.
                result.PercentCpuLoad = Math.Round(GetSessionCpu(p) * 100D / totalCpu, 2);
            }
            result.CurrentPagedPoolQuota = (int)p.QuotaPagedPoolUsage;
            result.CurrentVirtualSize = (int)p.VirtualSize;
            result.CurrentWorkingSetSize = (int)p.WorkingSetSize;
            result.PageFaultCount = (int)p.PageFaultCount;
            result.PageFileUsage = (int)p.PagefileUsage;
            result.PeakNonPagedPoolQuota = (int)p.QuotaPeakNonPagedPoolUsage;
            result.PeakPagedPoolQuota = (int)p.QuotaPeakPagedPoolUsage;
            result.PeakVirtualSize = (int)p.PeakVirtualSize;
            result.PeakWorkingSetSize = (int)p.PeakWorkingSetSize;
            result.PrivatePageCount = (int)p.PrivatePageCount;
            result.ParentId = parentId;
            return result;
        }

        /// <summary>
        /// Maps IMA state strings to ProcessState, and any string not listed, null included,
        /// becomes Unknown.
        /// </summary>
        private static ProcessState ToState(string p)
        {
            switch (p)
            {
                case "inited":
                    return ProcessState.Initialized;
                case "ready":
                    return ProcessState.Ready;
                case "run":
                    return ProcessState.Running;
                case "standby":
                    return ProcessState.Standby;
                case "terminate":
                    return ProcessState.Terminated;
                case "transit":
                    return ProcessState.InTransit;
                case "exec":
                    return ProcessState.Executive;
                case "freepage":
                    return ProcessState.WaitingFreePage;
                case "pagein":
                    return ProcessState.WaitingPagedIn;
                case "poolalloc":
                    return ProcessState.WaitingPoolAlloc;
                case "delayexec":
                    return ProcessState.Delayed;
                case "sspd":
                    return ProcessState.Suspended;
                case "userreq":
                    return ProcessState.WaitingUserRequest;
                case "eventprhi":
                    return ProcessState.EventHigh;
                case "eventprlw":
                    return ProcessState.EventLow;
                case "lpcrecv":
                    return ProcessState.LpcReceive;
                case "lpcreply":
                    return ProcessState.LpcReply;
                case "virtmem":
                    return ProcessState.WaitingMemory;
                case "pageout":
                    return ProcessState.PageOut;
                case "wait":
                    return ProcessState.WaitOther;
                default:
                    return ProcessState.Unknown;
            }
        }
    }
}

// Stand-in for the session subsystem (ISessions) of the XenApp farm behind the native remote
// access client: the user sessions on the farm's servers, held in memory. Only the calls that the
// farm, server and session jobs make are served. Each is declared below as the product's
// interface declares it (subsystem, event code, routing, parameters), so requests and replies go
// through the product's own marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of ISessions (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Sessions)]
    internal partial interface IFarmSessions
    {
        [EventHandler(1795, Routing = EventRouting.Best)]
        IMAResult EnumServerBasicSessions(HostId hostId, out BasicSessionInfo[] sessionList);

        [EventHandler(1815, Routing = EventRouting.Explicit)]
        IMAResult GetSessionCountOnServer(HostId hostId, bool bCountDisconnected, out uint count);

        [EventHandler(1817, Routing = EventRouting.Best)]
        IMAResult GetFarmSessionCount(out uint count);
    }

    internal sealed partial class SessionService : SubSystem, IFarmSessions
    {
        private const uint ProtocolIca = 1;

        private readonly ImaFarm farm;
        private readonly List<BasicSessionInfo> sessions = new List<BasicSessionInfo>();

        public SessionService(ImaFarm farm)
        {
            this.farm = farm;
            // Users working on the farm: two on XA-SRV01 (one of them disconnected), one on XA-SRV02.
            AddSession(farm.Hosts[0], 1, "alice", ImaUtil.ImaSessionStateActive, "Calculator");
            AddSession(farm.Hosts[0], 2, "bob", ImaUtil.ImaSessionStateDisconnected, "Calculator");
            AddSession(farm.Hosts[1], 1, "carol", ImaUtil.ImaSessionStateActive, "Calculator");
            // Two desktop sessions (one disconnected) on this machine's own server.
            AddSession(farm.LocalHost, 1, "dave", ImaUtil.ImaSessionStateActive, String.Empty);
            AddSession(farm.LocalHost, 2, "erin", ImaUtil.ImaSessionStateDisconnected, String.Empty);
        }

        /// <summary>The sessions of the server a host id names (the local host is the connected server).</summary>
        public IMAResult EnumServerBasicSessions(HostId hostId, out BasicSessionInfo[] sessionList)
        {
            FarmHost host = this.farm.HostForId(hostId);
            if (host == null)
            {
                sessionList = new BasicSessionInfo[0];
                return IMAResult.EntryNotFound;
            }
            lock (this.sessions)
                sessionList = this.sessions.Where(s => s.HostId.Value == host.Id).ToArray();
            return IMAResult.Success;
        }

        /// <summary>Served on the server the request was routed to.</summary>
        public IMAResult GetSessionCountOnServer(HostId hostId, bool bCountDisconnected, out uint count)
        {
            FarmHost host = ImaFarm.ServingHost;
            lock (this.sessions)
                count = (uint)this.sessions.Count(s => s.HostId.Value == host.Id
                    && (bCountDisconnected || s.SessionState != ImaUtil.ImaSessionStateDisconnected));
            return IMAResult.Success;
        }

        public IMAResult GetFarmSessionCount(out uint count)
        {
            lock (this.sessions)
                count = (uint)this.sessions.Count;
            return IMAResult.Success;
        }

        private void AddSession(FarmHost host, uint sessionId, string user, int state, string browserName)
        {
            DateTime logOn = new DateTime(2026, 3, 2, 8, 0, 0, DateTimeKind.Utc).AddMinutes(this.sessions.Count * 7);
            this.sessions.Add(new BasicSessionInfo
            {
                RecordName = host.Name + "#" + sessionId,
                SessionId = sessionId,
                SessionGuid = Guid.NewGuid().ToString("B"),
                SessionName = "ICA-TCP#" + sessionId,
                ClientName = user.ToUpperInvariant() + "-PC",
                SessionState = (uint)state,
                ServerName = host.Name,
                HostId = new HostId(host.Id),
                UserName = user,
                DomainName = "OBROTRO",
                LogonTime = logOn.ToFileTimeUtc(),
                ConnectTime = logOn.ToFileTimeUtc(),
                LaunchedBrowserName = browserName,
                InitialBrowserName = browserName,
                AppUid = new UID(0),
                ProtocolType = ProtocolIca,
                ColorDepth = 8,
                EncryptionLevel = 1,
            });
            AddClient(this.sessions[this.sessions.Count - 1]);
        }
    }
}

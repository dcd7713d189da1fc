// Stand-in for the farm-wide session calls of the session subsystem (ISessions): the sessions of
// the farm, of accounts and applications (by filter) and of the server the client is connected
// to, a session's details with its client, and the batch operations (disconnect, log off,
// message). Each session also keeps its client and its traffic counters, which the server
// subsystem's counter calls (FarmServers.ServersAndZones.cs) read and cap.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmSessions
    {
        [EventHandler(1793, Routing = EventRouting.Best)]
        IMAResult EnumFarmBasicSessions(out BasicSessionInfo[] SessionList);

        [EventHandler(1903, Routing = EventRouting.Best)]
        IMAResult FindSessions(string[] filter, bool bUseIsolationThreadPool, out BasicSessionInfo[] SessionList);

        [EventHandler(1934, Routing = EventRouting.Explicit)]
        IMAResult FindLocalSessions(HostId hostId, string filter, out BasicSessionInfo[] SessionList);

        [EventHandler(1932, Routing = EventRouting.Explicit)]
        IMAResult GetDetailedSessionInformationWithExtendedData(HostId hostId, uint SessionId, out DetailedSessionInfo SessionDetails);

        [EventHandler(1849, Routing = EventRouting.Best)]
        IMAResult BatchSessionsOperation(uint Operation, string SessionXmlString, string Title, string Message, uint Style, uint Timeout, out uint[] Results);
    }

    internal sealed partial class SessionService
    {
        private const uint OperationDisconnect = 0;
        private const uint OperationLogoff = 1;
        private const uint OperationSendMessage = 2;

        /// <summary>The session fields a filter term can test, by attribute id.</summary>
        private static readonly Dictionary<uint, Func<BasicSessionInfo, string>> FilterFields = new Dictionary<uint, Func<BasicSessionInfo, string>>
        {
            { 0x07070008, s => s.UserName },
            { 0x07070009, s => s.DomainName },
            { 0x07070013, s => s.LaunchedBrowserName },
        };

        /// <summary>The client of each session (its details) and its traffic.</summary>
        private readonly Dictionary<BasicSessionInfo, DetailedSessionInfo> clients = new Dictionary<BasicSessionInfo, DetailedSessionInfo>();
        private readonly Dictionary<BasicSessionInfo, SmcSessionCountersResponse> traffic = new Dictionary<BasicSessionInfo, SmcSessionCountersResponse>();

        public IMAResult EnumFarmBasicSessions(out BasicSessionInfo[] SessionList)
        {
            lock (this.sessions)
                SessionList = this.sessions.ToArray();
            return IMAResult.Success;
        }

        /// <summary>
        /// The sessions that match every filter term ("attribute=#text" or "attribute==value",
        /// the attribute id in hex; compared without case).
        /// </summary>
        public IMAResult FindSessions(string[] filter, bool bUseIsolationThreadPool, out BasicSessionInfo[] SessionList)
        {
            SessionList = new BasicSessionInfo[0];
            List<KeyValuePair<Func<BasicSessionInfo, string>, string>> terms = new List<KeyValuePair<Func<BasicSessionInfo, string>, string>>();
            foreach (string term in filter)
            {
                int op = term.IndexOf('=');
                uint id;
                Func<BasicSessionInfo, string> field;
                if (op < 0 || op + 1 >= term.Length || (term[op + 1] != '#' && term[op + 1] != '=')
                    || !UInt32.TryParse(term.Substring(0, op), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id)
                    || !FilterFields.TryGetValue(id, out field))
                    return IMAResult.InvalidArgument;
                terms.Add(new KeyValuePair<Func<BasicSessionInfo, string>, string>(field, term.Substring(op + 2)));
            }
            lock (this.sessions)
                SessionList = this.sessions.Where(s => terms.All(t => String.Equals(t.Key(s) ?? String.Empty, t.Value, StringComparison.OrdinalIgnoreCase))).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The sessions of the server the request reached, all ("*") or one by its guid.</summary>
        public IMAResult FindLocalSessions(HostId hostId, string filter, out BasicSessionInfo[] SessionList)
        {
            FarmHost host = ImaFarm.ServingHost;
            bool all = String.IsNullOrEmpty(filter) || filter == "*";
            lock (this.sessions)
                SessionList = this.sessions.Where(s => s.HostId.Value == host.Id
                    && (all || String.Equals(s.SessionGuid, filter, StringComparison.OrdinalIgnoreCase))).ToArray();
            return IMAResult.Success;
        }

        /// <summary>A session of the server the request reached, with its client.</summary>
        public IMAResult GetDetailedSessionInformationWithExtendedData(HostId hostId, uint SessionId, out DetailedSessionInfo SessionDetails)
        {
            lock (this.sessions)
            {
                BasicSessionInfo session = Find(ImaFarm.ServingHost, SessionId);
                SessionDetails = new DetailedSessionInfo();
                if (session == null)
                    return IMAResult.EntryNotFound;
                DetailedSessionInfo client;
                this.clients.TryGetValue(session, out client);
                SessionDetails = client ?? new DetailedSessionInfo();
                SessionDetails.SessionGuid = session.SessionGuid;
                SessionDetails.SessionName = session.SessionName;
                SessionDetails.HostId = session.HostId;
                SessionDetails.ConnectTime = session.ConnectTime;
                SessionDetails.DisconnectTime = session.DisconnectTime;
                SessionDetails.LogonTime = session.LogonTime;
                SessionDetails.ClientName = session.ClientName;
                SessionDetails.ColorDepth = session.ColorDepth;
                SessionDetails.EncryptionLevel = session.EncryptionLevel;
                SessionDetails.UserName = session.UserName;
                SessionDetails.DomainName = session.DomainName;
                SessionDetails.ProtocolType = session.ProtocolType;
                SessionDetails.SessionState = session.SessionState;
                SessionDetails.ServerName = session.ServerName;
                SessionDetails.SessionId = session.SessionId;
                SessionDetails.AccessSessionGuid = session.AccessSessionGuid;
                WithProcesses(SessionDetails, session);
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// Disconnects, logs off or sends a message to the sessions of SessionKeys/SessionKey
        /// (ServerKey/ServerName, SessionID): one result per key, in order.
        /// </summary>
        public IMAResult BatchSessionsOperation(uint Operation, string SessionXmlString, string Title, string Message, uint Style, uint Timeout, out uint[] Results)
        {
            Results = new uint[0];
            if (Operation != OperationDisconnect && Operation != OperationLogoff && Operation != OperationSendMessage)
                return IMAResult.InvalidArgument;
            XElement root;
            try
            {
                root = XElement.Parse(SessionXmlString ?? String.Empty);
            }
            catch (XmlException)
            {
                return IMAResult.InvalidArgument;
            }
            List<uint> results = new List<uint>();
            lock (this.sessions)
            {
                foreach (XElement key in root.Elements("SessionKey"))
                {
                    uint id;
                    FarmHost host = this.farm.HostForName((string)key.Element("ServerKey")?.Element("ServerName") ?? String.Empty);
                    BasicSessionInfo session = host != null && UInt32.TryParse((string)key.Element("SessionID"), NumberStyles.None, CultureInfo.InvariantCulture, out id)
                        ? Find(host, id) : null;
                    if (session != null && Operation == OperationDisconnect)
                    {
                        session.SessionState = ImaUtil.ImaSessionStateDisconnected;
                        session.DisconnectTime = DateTime.UtcNow.ToFileTimeUtc();
                    }
                    else if (session != null && Operation == OperationLogoff)
                    {
                        this.sessions.Remove(session);
                        this.clients.Remove(session);
                        this.traffic.Remove(session);
                    }
                    results.Add((uint)(session == null ? IMAResult.EntryNotFound : IMAResult.Success).Value);
                }
            }
            Results = results.ToArray();
            return IMAResult.Success;
        }

        /// <summary>The traffic counters of a session of a server, or null when it has none.</summary>
        internal SmcSessionCountersResponse Traffic(FarmHost host, uint sessionId)
        {
            lock (this.sessions)
            {
                BasicSessionInfo session = Find(host, sessionId);
                SmcSessionCountersResponse counters;
                return session != null && this.traffic.TryGetValue(session, out counters) ? counters : null;
            }
        }

        internal bool SetBandwidthCap(FarmHost host, uint sessionId, uint kilobitsPerSecond)
        {
            lock (this.sessions)
            {
                SmcSessionCountersResponse counters = Traffic(host, sessionId);
                if (counters != null)
                    counters.SessionBandwidthCapKBitsPerSecond = kilobitsPerSecond;
                return counters != null;
            }
        }

        /// <summary>The traffic of a server: the totals of its sessions.</summary>
        internal SmcServerCountersResponse ServerTraffic(FarmHost host)
        {
            lock (this.sessions)
            {
                SmcSessionCountersResponse[] counters = this.traffic.Where(t => t.Key.HostId.Value == host.Id).Select(t => t.Value).ToArray();
                return new SmcServerCountersResponse
                {
                    TotalBytesSentPreCompression = (ulong)counters.Sum(c => (long)c.TotalBytesSentPreCompression),
                    TotalBytesSentPostCompression = (ulong)counters.Sum(c => (long)c.TotalBytesSentPostCompression),
                    TotalBytesReceivedPreExpansion = (ulong)counters.Sum(c => (long)c.TotalBytesReceivedPreExpansion),
                    TotalBytesReceivedPostExpansion = (ulong)counters.Sum(c => (long)c.TotalBytesReceivedPostExpansion),
                };
            }
        }

        private BasicSessionInfo Find(FarmHost host, uint sessionId)
        {
            return this.sessions.FirstOrDefault(s => s.HostId.Value == host.Id && s.SessionId == sessionId);
        }

        /// <summary>The client a new session connected from, and the traffic it has had so far.</summary>
        private void AddClient(BasicSessionInfo session)
        {
            uint n = (uint)this.sessions.Count;
            bool active = session.SessionState == ImaUtil.ImaSessionStateActive;
            this.clients[session] = new DetailedSessionInfo
            {
                ClientAddress = "198.51.100." + (10 + n).ToString(CultureInfo.InvariantCulture),
                ClientAddressFamily = 2,
                ClientVersion = "12.1.0." + (20 + n).ToString(CultureInfo.InvariantCulture),
                ClientBuildNumber = 20 + n,
                ClientDirectory = @"C:\Program Files\Obrotro\Online Plugin",
                ClientProductId = 1,
                ClientHardwareId = 0x1000 + n,
                ClientResolution = "1280x1024",
                ClientBuffers = "0/0",
                ServerBuffers = "0/0",
                AccessSessionConditions = new string[0],
            };
            this.traffic[session] = new SmcSessionCountersResponse
            {
                TotalBytesSentPreCompression = 2500000 * n + 400000,
                TotalBytesSentPostCompression = 800000 * n + 150000,
                TotalBytesReceivedPreExpansion = 200000 * n + 30000,
                TotalBytesReceivedPostExpansion = 450000 * n + 70000,
                LastLatency = active ? 40 + n : 0,
                AverageLatency = 45 + n,
                LatencyDeviation = 6,
                OutputSpeedInBytesPerSec = active ? 12000 * n : 0,
                InputSpeedInBytesPerSec = active ? 2500 * n : 0,
            };
            StartSession(session);
            LogOn(session);
        }
    }
}

// Stand-in for the application streaming session subsystem (IRadeSession) of the XenApp farm
// behind the native remote access client: the streaming sessions on the farm's servers and the
// offline licences its users have checked out, held in memory. Only the calls that the streaming
// session and offline licence jobs make are served, each declared as 044's IRadeSession declares
// it (event code, routing, parameters), so requests and replies go through the product's own
// marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IRadeSession (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface((SubSystemId)0x048)]
    internal interface IFarmStreamingSessions
    {
        [EventHandler(15, Routing = EventRouting.Best)]
        IMAResult ListOfflineLicense(string userName, out RadeOfflineLicenseEventObject[] offlineLicenses);

        [EventHandler(21, Routing = EventRouting.Best)]
        IMAResult EnumSessions(byte sessionType, string clientId, string appBrowserName, string hostName, bool sessionCountOnly,
            out RadeSessionEventObject[] sessions);
    }

    internal sealed class StreamingSessionService : SubSystem, IFarmStreamingSessions
    {
        private const byte StreamedToServer = 1;
        private const byte StreamedToClient = 0;
        private const byte StateActive = 2;
        private const uint NamedUserModel = 0;
        private const uint ConcurrentUserModel = 1;
        private const uint LeaseMinutes = 21 * 24 * 60;

        private readonly List<RadeSessionEventObject> sessions = new List<RadeSessionEventObject>();
        private readonly List<RadeOfflineLicenseEventObject> licenses = new List<RadeOfflineLicenseEventObject>();

        public StreamingSessionService(ImaFarm farm)
        {
            // Applications streamed to two of the servers and to one client desktop, and the
            // offline licences of two users who take their applications on the road.
            DateTime start = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
            AddSession(StreamedToServer, farm.Hosts[0], "alice", "ALICE-PC", "Calculator", start);
            AddSession(StreamedToServer, farm.Hosts[1], "carol", "CAROL-PC", "Writer", start.AddMinutes(25));
            AddSession(StreamedToClient, farm.Hosts[0], "dave", "DAVE-LAPTOP", "Writer", start.AddMinutes(40));
            AddLicense(farm.Hosts[0], "dave", ConcurrentUserModel, start.AddDays(-3));
            AddLicense(farm.Hosts[1], "erin", NamedUserModel, start.AddDays(-10));
        }

        /// <summary>The licences of one user, or of every user for "*".</summary>
        public IMAResult ListOfflineLicense(string userName, out RadeOfflineLicenseEventObject[] offlineLicenses)
        {
            lock (this.licenses)
                offlineLicenses = this.licenses.Where(l => userName == "*" || String.Equals(l.UserName, userName, StringComparison.OrdinalIgnoreCase)).ToArray();
            return IMAResult.Success;
        }

        /// <summary>
        /// The sessions of one type; a client id, application or client host name given (not empty)
        /// narrows them. When only the count is wanted, the sessions come back without their details.
        /// </summary>
        public IMAResult EnumSessions(byte sessionType, string clientId, string appBrowserName, string hostName, bool sessionCountOnly,
            out RadeSessionEventObject[] sessions)
        {
            lock (this.sessions)
            {
                sessions = this.sessions.Where(s => s.SessionType == sessionType
                    && (String.IsNullOrEmpty(clientId) || String.Equals(s.ClientId, clientId, StringComparison.OrdinalIgnoreCase))
                    && (String.IsNullOrEmpty(appBrowserName) || String.Equals(s.LaunchedBrowserName, appBrowserName, StringComparison.OrdinalIgnoreCase))
                    && (String.IsNullOrEmpty(hostName) || String.Equals(s.ClientName, hostName, StringComparison.OrdinalIgnoreCase))).ToArray();
            }
            if (sessionCountOnly)
                sessions = sessions.Select(s => new RadeSessionEventObject()).ToArray();
            return IMAResult.Success;
        }

        private void AddSession(byte type, FarmHost host, string user, string client, string browserName, DateTime start)
        {
            this.sessions.Add(new RadeSessionEventObject
            {
                Version = 1,
                State = StateActive,
                SessionType = type,
                ProductType = 1,
                SessionGuid = Guid.NewGuid().ToString("B"),
                StartTime = ImaUtil.ToUidString((ulong)(start - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds),
                SessionName = "RADE#" + (this.sessions.Count + 1),
                ClientId = Guid.NewGuid().ToString("B"),
                ClientName = client,
                UserName = user,
                UserDomain = "OBROTRO",
                ServerName = host.Name,
                AppName = browserName,
                LaunchedBrowserName = browserName,
                InitialBrowserName = browserName,
                UncPath = @"\\fileserver\profiles\" + browserName + @"\" + browserName + ".profile",
                HostId = host.Id,
            });
        }

        /// <summary>The checkout time and the lease are counted in minutes (since 1970).</summary>
        private void AddLicense(FarmHost host, string user, uint model, DateTime checkout)
        {
            this.licenses.Add(new RadeOfflineLicenseEventObject
            {
                Version = 1,
                LicenseCheckoutTime = (uint)(checkout - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMinutes,
                LicenseLease = LeaseMinutes,
                UserName = user,
                HostId = host.Id,
                LicenseModel = model,
            });
        }
    }
}

// Stand-in for the user profiles of the sessions on the XenApp farm's servers (made on a server at
// its user's first log-on there) and the printers that a session's client brings into it, which
// the session gets on the server driver that the farm maps the client's driver to (see
// FarmPrinters.cs), else on the universal driver; and the calls of the session subsystem
// (ISessions) that the session profile and session printer reads make, by session guid. Declared
// as 044's ISessions declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmSessions
    {
        [EventHandler(1925, Routing = EventRouting.Explicit)]
        IMAResult GetUserProfileInfo(HostId hostId, string SessionGuid, out string ProfilePath, out ulong ProfileSize);

        [EventHandler(1927, Routing = EventRouting.Explicit)]
        IMAResult GetSessionPrinterInfo(HostId hostId, string SessionGuid, out SessionPrinterInfo[] PrinterInfos);
    }

    internal sealed partial class SessionService
    {
        /// <summary>The local printers that the client machines have, one of which each client gets.</summary>
        private static readonly string[] LocalPrinters = { "HP LaserJet 5", "Canon iR C3200 PS3", "Epson Stylus Photo R800" };

        /// <summary>The size of each user profile, by server and profile path.</summary>
        private readonly Dictionary<string, ulong> profiles = new Dictionary<string, ulong>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The printers of each client machine (named after their drivers), by client name.</summary>
        private readonly Dictionary<string, string[]> clientPrinters = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The profile of the user of a session of the server the request reached.</summary>
        public IMAResult GetUserProfileInfo(HostId hostId, string SessionGuid, out string ProfilePath, out ulong ProfileSize)
        {
            lock (this.sessions)
            {
                BasicSessionInfo session = FindByGuid(SessionGuid);
                ProfilePath = session == null ? String.Empty : UserProfilePath(session);
                ProfileSize = session == null ? 0 : this.profiles[session.ServerName + ProfilePath];
                return session == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>
        /// The printers of a session of the server the request reached: those of its client, each
        /// created in the session under the client's and the session's names.
        /// </summary>
        public IMAResult GetSessionPrinterInfo(HostId hostId, string SessionGuid, out SessionPrinterInfo[] PrinterInfos)
        {
            PrinterInfos = new SessionPrinterInfo[0];
            string[] printers;
            lock (this.sessions)
            {
                BasicSessionInfo session = FindByGuid(SessionGuid);
                if (session == null)
                    return IMAResult.EntryNotFound;
                if (!this.clientPrinters.TryGetValue(session.ClientName, out printers))
                    return IMAResult.Success;
                PrinterService printing = this.farm.Service<PrinterService>(SubSystemId.Printer);
                PrinterInfos = printers.Select(printer => new SessionPrinterInfo
                {
                    Name = printer + " (from " + session.ClientName + ") in session " + session.SessionId,
                    SessionGuid = session.SessionGuid,
                    DriverName = printing.SessionDriver(printer),
                }).ToArray();
            }
            return IMAResult.Success;
        }

        /// <summary>
        /// The user's profile on the session's server, made at the user's first log-on there, and
        /// the printers of the client the session connected from.
        /// </summary>
        private void LogOn(BasicSessionInfo session)
        {
            string profile = session.ServerName + UserProfilePath(session);
            if (!this.profiles.ContainsKey(profile))
                this.profiles[profile] = (ulong)(18 + 7 * this.profiles.Count) * 1024 * 1024;
            this.clientPrinters[session.ClientName] = new[] { LocalPrinters[(this.sessions.Count - 1) % LocalPrinters.Length], "Microsoft XPS Document Writer" };
        }

        private BasicSessionInfo FindByGuid(string sessionGuid)
        {
            FarmHost host = ImaFarm.ServingHost;
            return this.sessions.FirstOrDefault(s => s.HostId.Value == host.Id && String.Equals(s.SessionGuid, sessionGuid, StringComparison.OrdinalIgnoreCase));
        }

        private static string UserProfilePath(BasicSessionInfo session)
        {
            return @"C:\Users\" + session.UserName;
        }
    }
}

// Stand-in for the upkeep of the XenApp farm's servers that the server hotfix, server removal and
// configuration log test jobs read and write through the server subsystems (see FarmServers.cs):
// the hotfixes installed on each server, taking a server out of the farm (with its sessions, and
// its place in application server tables, worker groups and its zone), and the test of the
// configuration logging database connection. Declared as 041's IComSrv declares them.
using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.SubSystems;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmCommonServers
    {
        [EventHandler(0x004c, Routing = EventRouting.Best)]
        IMAResult UninstallServer(uint hostId);

        [EventHandler(0x007c, Routing = EventRouting.Best)]
        IMAResult TestConnection(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message);
    }

    internal sealed partial class ServerService
    {
        /// <summary>
        /// The hotfixes installed on a server: the rollup pack on every server, and on the first
        /// two a hotfix that came before it (which the rollup replaces).
        /// </summary>
        private ImaMsi30HotFix[] HotfixesOf(FarmHost host)
        {
            string[] names = host.Id <= 2 ? new[] { "XA650W2K8R2X64001", "XA650W2K8R2X64R01" } : new[] { "XA650W2K8R2X64R01" };
            return names.Select((name, i) => new ImaMsi30HotFix
            {
                Name = name,
                InstalledBy = @"OBROTRO\FarmAdmin",
                InstalledOn = (ulong)(host.InstallDate.AddDays(7 * (i + 1)) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
                Valid = 1,
                ProductName = "Obrotro Farm Server",
                ProductVersion = this.farm.ProductVersion,
                ProductLanguage = "1033",
                Classification = name.EndsWith("001", StringComparison.Ordinal) ? "Hotfix" : "Hotfix Rollup Pack",
                Replaces = name.EndsWith("R01", StringComparison.Ordinal) ? new[] { "XA650W2K8R2X64001" } : new string[0],
                MoreInfo = "http://support.obrotro.test/hotfixes/" + name,
                HotfixFileList = new string[0],
            }).ToArray();
        }
    }

    internal sealed partial class CommonServerService
    {
        /// <summary>
        /// Takes a server out of the farm. The server the client is connected to serves the
        /// request, and cannot take itself out.
        /// </summary>
        public IMAResult UninstallServer(uint hostId)
        {
            FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Id == hostId);
            if (host == null)
                return IMAResult.EntryNotFound;
            if (host == this.farm.ConnectedHost)
                return IMAResult.InvalidArgument;
            this.farm.RemoveHost(host);
            return IMAResult.Success;
        }

        /// <summary>
        /// The connection works when the database server that the connection string names answers
        /// on its port.
        /// </summary>
        public IMAResult TestConnection(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message)
        {
            string host;
            int port;
            if ((dbType != DatabaseSqlServer && dbType != DatabaseOracle) || !DatabaseServer(dbType, conn, out host, out port))
            {
                ir = IMAResult.InvalidArgument;
                message = "Configuration logging has no database to connect to.";
                return IMAResult.Success;
            }
            ir = Reachable(host, port) ? IMAResult.Success : IMAResult.DestinationUnreachable;
            message = ir.IsError ? String.Format("Cannot reach the configuration logging database server {0} on port {1}.", host, port) : String.Empty;
            return IMAResult.Success;
        }
    }

    public sealed partial class ImaFarm
    {
        /// <summary>
        /// Takes a server out of the farm, with its sessions and its place in the applications'
        /// server tables and in the worker groups; its zone elects another master, or is gone when
        /// it was the zone's last server.
        /// </summary>
        internal void RemoveHost(FarmHost host)
        {
            lock (this.sync)
            {
                this.hosts.Remove(host);
                if (!this.hosts.Any(h => String.Equals(h.Zone, host.Zone, StringComparison.OrdinalIgnoreCase)))
                    this.zoneMasters.Remove(host.Zone);
                else if (String.Equals(this.zoneMasters[host.Zone], host.Name, StringComparison.OrdinalIgnoreCase))
                    ForceElection(host.Zone);
            }
            Sessions.RemoveServer(host);
            Service<CommonApplicationService>(SubSystemId.Application).Applications.RemoveServer(host.Uid);
            Service<WorkerGroupService>(SubSystemId.WorkerGroup).RemoveServer(host.Uid);
        }
    }

    internal sealed partial class SessionService
    {
        internal void RemoveServer(FarmHost host)
        {
            lock (this.sessions)
                this.sessions.RemoveAll(s => s.HostId.Value == host.Id);
        }
    }

    internal sealed partial class FarmApplications
    {
        internal void RemoveServer(ulong serverUid)
        {
            lock (Sync)
            {
                foreach (PublishedApplication app in this.apps.Where(a => a.Details.App5.ServerTable != null))
                    app.Details.App5.ServerTable.Servers = app.Details.App5.ServerTable.Servers.Where(s => s.ServerUid != serverUid).ToArray();
            }
        }
    }

    internal sealed partial class WorkerGroupService
    {
        internal void RemoveServer(ulong serverUid)
        {
            lock (this.sync)
            {
                foreach (WorkerGroup group in this.groups.Values.Where(g => g.Data.ServerUIDs != null))
                    group.Data.ServerUIDs = group.Data.ServerUIDs.Where(uid => uid != serverUid).ToArray();
            }
        }
    }
}

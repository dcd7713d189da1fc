// Stand-in for the server subsystems of the XenApp farm behind the native remote access client:
// the server subsystem (IMFSrv) and the common server subsystem (IComSrv), answering from the
// farm's servers (ImaFarm.Hosts), in the server folders. Only the calls that the farm, server
// and application jobs make are served. Each is declared below as the product's interface
// declares it (subsystem, event code, routing, parameters), so requests and replies go through
// the product's own marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IMFSrv (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.MFServer)]
    internal partial interface IFarmServers
    {
        [EventHandler(14, Routing = EventRouting.Best)]
        IMAResult GetNameByUid(ulong serverUid, out string serverName);

        [EventHandler(12, Routing = EventRouting.Best)]
        IMAResult GetUidByName(string name, out ulong uid);

        [EventHandler(630, Routing = EventRouting.Best)]
        IMAResult GetServerDataByNameExt(IList<string> serverNames, out CpsServerDataExt[] servers);

        [EventHandler(783, Routing = EventRouting.Best)]
        IMAResult GetServerDataByName2(IList<string> serverNames, out CpsServerData2[] servers);

        [EventHandler(571, Routing = EventRouting.Best)]
        IMAResult GetServerPropertyOffline4(ulong serverUid, byte subset, out ImaServerProperty4 server);

        [EventHandler(617, Routing = EventRouting.Local)]
        IMAResult QueryLocalServerProductVersion(out string version);

        [EventHandler(825, Routing = EventRouting.ByHostIdParam)]
        IMAResult CheckSpoolerHealth(HostId remoteHostID, out bool isHealthy);
    }

    /// <summary>The calls of IComSrv (Obrotro.IMA.Interop) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.COMSrv)]
    internal partial interface IFarmCommonServers
    {
        // IMA_EVENT_GET_SERVER_UID
        [EventHandler(0x001f, Routing = EventRouting.Best)]
        IMAResult GetServerUid(string serverName, ushort type, out ulong serverUid);

        // IMA_EVENT_GET_HID_BY_SN
        [EventHandler(0x0037)]
        IMAResult GetHostIdByServerName(string serverName, out uint hostId);

        // IMA_EVENT_GET_FOLDER_DN
        [EventHandler(0x0058, Routing = EventRouting.Best)]
        IMAResult GetFolderDN(ulong folderUid, out string folderDN);

        // IMA_EVENT_ENUM_SERVERS
        [EventHandler(0x003b, Routing = EventRouting.Best)]
        IMAResult EnumServers(ushort prodType, out ImaNode[] nodes);
    }

    internal sealed partial class ServerService : SubSystem, IFarmServers
    {
        /// <summary>The root server folder of the farm.</summary>
        internal static readonly ulong RootFolderUid = new UID(1, ImaUtil.ImaObjectCommonServerFolder, 1).Value;
        internal const string RootFolderName = "Servers";

        private const uint PlatformWin32NT = 2;
        private const ushort ProcessorArchitectureAmd64 = 9;
        private const int FqdnNameIndex = 3;

        private readonly ImaFarm farm;

        public ServerService(ImaFarm farm)
        {
            this.farm = farm;
        }

        public IMAResult GetUidByName(string name, out ulong uid)
        {
            FarmHost host = this.farm.HostForName(name);
            uid = host == null ? 0 : host.Uid;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult GetNameByUid(ulong serverUid, out string serverName)
        {
            FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Uid == serverUid);
            serverName = host == null ? String.Empty : host.Name;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>One record per name, in order, each with its own result.</summary>
        public IMAResult GetServerDataByName2(IList<string> serverNames, out CpsServerData2[] servers)
        {
            servers = serverNames.Select(name =>
            {
                FarmHost host = this.farm.HostForName(name);
                return host == null ? new CpsServerData2 { ServerName = name, Result = (uint)IMAResult.EntryNotFound.Value } : ToServerData(host);
            }).ToArray();
            return IMAResult.Success;
        }

        public IMAResult GetServerDataByNameExt(IList<string> serverNames, out CpsServerDataExt[] servers)
        {
            servers = serverNames.Select(name =>
            {
                FarmHost host = this.farm.HostForName(name);
                if (host == null)
                    return new CpsServerDataExt { ServerName = name, Result = (uint)IMAResult.EntryNotFound.Value };
                // The XML port, RDP port and shadowing setting are fixed for every server in this
                // stub. The real call returns each server's own settings.
                return new CpsServerDataExt { ServerName = host.Name, XmlPortNumber = 80, RdpPort = 3389, EnableShadowing = true };
            }).ToArray();
            return IMAResult.Success;
        }

        public IMAResult GetServerPropertyOffline4(ulong serverUid, byte subset, out ImaServerProperty4 server)
        {
            FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Uid == serverUid);
            if (host == null)
            {
                server = new ImaServerProperty4();
                return IMAResult.EntryNotFound;
            }
            string[] names = new string[FqdnNameIndex + 1];
            names[0] = host.Name;
            names[FqdnNameIndex] = host.Name.ToLowerInvariant() + "." + host.DnsDomain;
            Version version = new Version(this.farm.ProductVersion);
            // Every server reports the same fixed OS version, processor architecture and ICA port
            // here, whatever the host. The real subsystem reports each server's own.
            server = new ImaServerProperty4
            {
                ComputerName = host.Name,
                OSMajorVersion = 6,
                OSMinorVersion = 1,
                OSBuildNumber = 7601,
                PlatformId = PlatformWin32NT,
                ProcessorArchitecture = ProcessorArchitectureAmd64,
                ProductMajorVersion = (uint)version.Major,
                ProductMinorVersion = (uint)version.Minor,
                TcpAddress = new[] { host.Address },
                IcaPortNumber = 1494,
                ServerNames = names,
            };
            server.Msi30HotFixes = HotfixesOf(host);
            server.NumMsi30HotFix = (uint)server.Msi30HotFixes.Length;
            return IMAResult.Success;
        }

        public IMAResult QueryLocalServerProductVersion(out string version)
        {
            version = this.farm.ProductVersion;
            return IMAResult.Success;
        }

        public IMAResult CheckSpoolerHealth(HostId remoteHostID, out bool isHealthy)
        {
            // This stub never queries the spooler. A known host counts as healthy while it is
            // online, whereas the real call is routed to that host to ask it.
            FarmHost host = this.farm.HostForId(remoteHostID);
            isHealthy = host != null && host.Online;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        private CpsServerData2 ToServerData(FarmHost host)
        {
            return WithSettings(host, new CpsServerData2
            {
                ServerName = host.Name,
                ServerUid = host.Uid,
                ServerFolderUid = this.farm.Service<CommonServerService>(SubSystemId.COMSrv).FolderOf(host),
                Product = "Obrotro Farm Server",
                CpsVersion = this.farm.ProductVersion,
                CpsBuild = 0,
                CpsEdition = "ENT",
                WinNTServicePack = "Service Pack 1",
                CpsWinServicePack = String.Empty,
                ZoneName = host.Zone,
                ZoneRanking = host.Ranking,
                CpsInstallDate = (uint)(host.InstallDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds,
                WinNTVerMajor = 6,
                WinNTVerMinor = 1,
                WinNTBuild = 7601,
                PlatformId = PlatformWin32NT,
                ProcessorArchitecture = ProcessorArchitectureAmd64,
                TcpAddress = new[] { host.Address },
                IcaPort = 1494,
                EnableLogOn = host.Online,
                InstallLocation = @"C:\Program Files (x86)\Obrotro\",
                Result = (uint)IMAResult.Success.Value,
            });
        }
    }

    internal sealed partial class CommonServerService : SubSystem, IFarmCommonServers
    {
        private readonly ImaFarm farm;

        public CommonServerService(ImaFarm farm)
        {
            this.farm = farm;
        }

        public IMAResult GetHostIdByServerName(string serverName, out uint hostId)
        {
            FarmHost host = this.farm.HostForName(serverName);
            hostId = host == null ? 0 : host.Id;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>The UID of a server of the farm, as a server or as a common server object.</summary>
        public IMAResult GetServerUid(string serverName, ushort type, out ulong serverUid)
        {
            FarmHost host = type == ImaUtil.ImaObjectMFServer || type == ImaUtil.ImaObjectCommonServer ? this.farm.HostForName(serverName) : null;
            serverUid = host == null ? 0 : new UID((ushort)host.Id, type, host.Id).Value;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult GetFolderDN(ulong folderUid, out string folderDN)
        {
            folderDN = this.folders.PathOf(folderUid) ?? String.Empty;
            return folderDN.Length == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>The farm's servers of one product type (its servers are all of the server type).</summary>
        public IMAResult EnumServers(ushort prodType, out ImaNode[] nodes)
        {
            nodes = prodType != ImaUtil.ImaObjectMFServer
                ? new ImaNode[0]
                : this.farm.Hosts.Select(h => new ImaNode { Uid = h.Uid, Name = h.Name }).ToArray();
            return IMAResult.Success;
        }
    }
}

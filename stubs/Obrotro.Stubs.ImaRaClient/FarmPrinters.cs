// Stand-in for the printer management subsystem (IPrinter) of the XenApp farm behind the native
// remote access client, held in memory: the printer drivers installed on the farm's servers, their
// replication and auto-replication list, the print servers the farm has imported and their
// printers, driver compatibility and mapping lists, the printers configured for DOS and Windows CE
// clients, and each server's printing bandwidth limit. The print servers are other machines: the
// ones the farm can reach are the table below, so importing or refreshing one reads its printers
// from there. Only the calls that the printer jobs make are served, declared as the product's
// IPrinter (042) declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>
    /// A printer of the farm in the wire layout of ImaFarmPrinter, whose printer settings
    /// (ImaDevMode) are only ever read: here they go out as an empty settings mask.
    /// </summary>
    internal sealed class FarmPrinter : ImaCustomData
    {
        public UInt64 PrinterUid { get; set; }
        public UInt64 DriverUid { get; set; }
        public UInt64 ServerUid { get; set; }
        public string PrinterName { get; set; }
        public string DriverName { get; set; }
        public string ServerName { get; set; }
        public string Location { get; set; }
        public byte DriverOS { get; set; }
        public byte Options { get; set; }
        public Int32 DevModeOptions { get; set; }
    }

    /// <summary>The calls of IPrinter (Obrotro.IMA.Interop) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Printer)]
    internal partial interface IFarmPrinters
    {
        [EventHandler(39, Routing = EventRouting.Best)]
        IMAResult GetPrinterServerData(ulong[] serverUids, out ImaNetworkDcpsPrint[] settings);

        [EventHandler(640, Routing = EventRouting.Best)]
        IMAResult SetPrintingBandwidth(PrinterBandwidth[] printers);

        [EventHandler(37, Routing = EventRouting.Best)]
        IMAResult EnumFarmPrinters2(out FarmPrinter[] printers);

        [EventHandler(21, Routing = EventRouting.Best)]
        IMAResult UpdatePrintersForServer(ulong serverUid);

        [EventHandler(1, Routing = EventRouting.Best)]
        IMAResult ConnectNetworkServer(string server, string user, byte[] pwd, string domain);

        [EventHandler(27, Routing = EventRouting.Best)]
        IMAResult DisconnectNetworkServerByName(string server);

        [EventHandler(5, Routing = EventRouting.Best)]
        IMAResult EnumFarmDrivers(out ImaDriverInfo[] drivers);

        [EventHandler(9, Routing = EventRouting.Best)]
        IMAResult EnumDrivers(ulong serverUid, out ImaDriverInfo[] drivers);

        [EventHandler(265, Routing = EventRouting.Best)]
        IMAResult QueryAutoReplicateDriversObjects(out AutoReplicatedDriver[] drivers);

        [EventHandler(33, Routing = EventRouting.Best)]
        IMAResult GetDriverInfo2(ulong driverUid, out string name, out byte os);

        [EventHandler(580, Routing = EventRouting.Best)]
        IMAResult EnumDosAndWinCEClientPrinters(out ClientPrinterInfo[] printers);

        [EventHandler(422, Routing = EventRouting.Best)]
        IMAResult QueryDriverSecurityObjects(out ImaDriverSecurityInfo[] drivers);

        [EventHandler(390, Routing = EventRouting.Best)]
        IMAResult QueryPrinterMapping(out PrinterMappingInfo[] printers);

        [EventHandler(19, Routing = EventRouting.Best)]
        IMAResult EnumNetworkServers(out NetworkPrintServer[] servers);

        [EventHandler(15, Routing = EventRouting.Best)]
        IMAResult RefreshNetworkServer(ulong uid, string user, byte[] pwd, string domain);

        [EventHandler(564, Routing = EventRouting.Best)]
        IMAResult DeleteClientAutoCreatedPrinters(ulong[] printerUids);

        [EventHandler(562, Routing = EventRouting.Best)]
        IMAResult AddClientAutoCreatedPrinters(ClientPrinterInfo[] printers);

        [EventHandler(263, Routing = EventRouting.Best)]
        IMAResult RemoveAutoReplicateDriversObject(ulong[] uids);

        [EventHandler(256, Routing = EventRouting.Best)]
        IMAResult ReplicateDrivers(ushort options, ulong driverUid, ulong serverUid, ulong[] destUids);

        [EventHandler(416, Routing = EventRouting.Best)]
        IMAResult AddDriverSecurityObject(bool allowed, byte os, ImaDriverName[] driverNames);

        [EventHandler(418, Routing = EventRouting.Best)]
        IMAResult UpdateDriverSecurityObject(ulong uid, bool allowed, string driverName, byte os);

        [EventHandler(420, Routing = EventRouting.Best)]
        IMAResult DeleteDriverSecurityObject(ulong[] uids);

        [EventHandler(388, Routing = EventRouting.Best)]
        IMAResult DeletePrinterMapping(ulong[] uids);

        [EventHandler(384, Routing = EventRouting.Best)]
        IMAResult AddPrinterMapping(PrinterMappingCreate[] drivers);

        [EventHandler(386, Routing = EventRouting.Best)]
        IMAResult UpdatePrinterMapping(PrinterMappingInfo driver);

        [EventHandler(17, Routing = EventRouting.Best)]
        IMAResult EnumServersForDriverForAllPlatforms(string driverName, out ImaNode[] servers);

        [EventHandler(572, Routing = EventRouting.Best)]
        IMAResult ResetClientAutoCreatedPrinterByUid(ulong uid);
    }

    internal sealed partial class PrinterService : SubSystem, IFarmPrinters
    {
        private const ushort ObjectType = (ushort)SubSystemId.Printer;
        /// <summary>The driver platform of the farm's servers (Windows Server 2008, 64-bit).</summary>
        private const byte ServerPlatform = ImaUtil.DriverOSWin2K8X64;
        private const ushort ReplicateOverwrite = 1, ReplicateAutomatically = 2;
        private const uint ClientPrinterDownloaded = 1;

        /// <summary>
        /// The print servers on the farm's network and the printers each shares: server, printer,
        /// driver, location.
        /// </summary>
        private static readonly string[][] Network =
        {
            new[] { "PRN-HQ", "HQ-Laser-1", "HP Universal Printing PCL 6", "Headquarters, reception" },
            new[] { "PRN-HQ", "HQ-Color", "Lexmark Universal v2", "Headquarters, third floor" },
            new[] { "PRN-LAB", "LAB-Plotter", "HP Universal Printing PS", "Laboratory" },
            new[] { "PRN-01", "Floor1-Laser", "HP Universal Printing PCL 6", "First floor" },
            new[] { "PRN-01", "Floor1-Copier", "Canon Generic PCL6 Driver", "First floor, copy room" },
            new[] { "PRN-02", "Floor2-Color", "HP Universal Printing PS", "Second floor" },
        };

        private readonly ImaFarm farm;
        private readonly object sync = new object();
        private readonly List<Driver> drivers = new List<Driver>();
        private readonly List<AutoReplicatedDriver> autoReplicated = new List<AutoReplicatedDriver>();
        private readonly List<NetworkPrintServer> printServers = new List<NetworkPrintServer>();
        private readonly List<FarmPrinter> printers = new List<FarmPrinter>();
        private readonly List<ImaDriverSecurityInfo> compatibility = new List<ImaDriverSecurityInfo>();
        private readonly List<PrinterMappingInfo> mappings = new List<PrinterMappingInfo>();
        private readonly List<ClientPrinterInfo> clientPrinters = new List<ClientPrinterInfo>();
        private readonly Dictionary<uint, uint> bandwidth = new Dictionary<uint, uint>();
        private uint nextId;

        public PrinterService(ImaFarm farm)
        {
            this.farm = farm;
            IList<FarmHost> hosts = farm.Hosts;
            Install("HP Universal Printing PCL 6", hosts[0], hosts[1]);
            Install("HP Universal Printing PS", hosts[0]);
            Install("Obrotro Universal Printer", hosts.ToArray());
            Install("Lexmark Universal v2", hosts.ToArray());
            Install("Canon Generic PCL6 Driver", hosts[2]);
            this.autoReplicated.Add(new AutoReplicatedDriver { DriverUid = NewUid(), DriverName = Named("Obrotro Universal Printer").Uid, ServerUid = hosts[0].Uid });
            this.autoReplicated.Add(new AutoReplicatedDriver { DriverUid = NewUid(), DriverName = Named("Lexmark Universal v2").Uid, ServerUid = hosts[1].Uid, Overwrite = true });
            Import("PRN-HQ");
            Import("PRN-LAB");
            this.compatibility.Add(new ImaDriverSecurityInfo { SecurityUid = NewUid(), DriverName = "HP LaserJet 2100 PCL6", Allowed = false, Platform = ServerPlatform });
            this.compatibility.Add(new ImaDriverSecurityInfo { SecurityUid = NewUid(), DriverName = "Obrotro Universal Printer", Allowed = true, Platform = ServerPlatform });
            this.mappings.Add(new PrinterMappingInfo { MappingUid = NewUid(), ClientPrinterName = "HP LaserJet 5", ServerPrinterName = "HP Universal Printing PCL 6", Platform = ServerPlatform });
            this.mappings.Add(new PrinterMappingInfo { MappingUid = NewUid(), ClientPrinterName = "Canon iR C3200 PS3", ServerPrinterName = "Canon Generic PCL6 Driver", Platform = ServerPlatform });
            this.clientPrinters.Add(new ClientPrinterInfo { Uid = NewUid(), ClientName = "WINCE-TERM01", PrinterName = "Front Desk", DriverName = "HP LaserJet 4", PortName = "LPT1:", Status = ClientPrinterDownloaded });
            this.clientPrinters.Add(new ClientPrinterInfo { Uid = NewUid(), ClientName = "DOS-KIOSK02", PrinterName = "Kiosk Printer", DriverName = "Epson FX-80", PortName = "COM1:" });
        }

        /// <summary>One record per server uid, in order; no limit (0) until one is set.</summary>
        public IMAResult GetPrinterServerData(ulong[] serverUids, out ImaNetworkDcpsPrint[] settings)
        {
            lock (this.sync)
            {
                settings = serverUids.Select(uid =>
                {
                    FarmHost host = FarmUids.Host(this.farm, uid);
                    uint limit;
                    if (host == null)
                        return new ImaNetworkDcpsPrint { ServerUid = uid, Result = (uint)IMAResult.EntryNotFound.Value };
                    this.bandwidth.TryGetValue(host.Id, out limit);
                    return new ImaNetworkDcpsPrint { ServerUid = uid, Bandwidth = limit };
                }).ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult SetPrintingBandwidth(PrinterBandwidth[] printers)
        {
            if (printers.Any(p => FarmUids.Host(this.farm, p.ServerUid) == null))
                return IMAResult.EntryNotFound;
            lock (this.sync)
            {
                foreach (PrinterBandwidth limit in printers)
                    this.bandwidth[FarmUids.Host(this.farm, limit.ServerUid).Id] = limit.Bandwidth;
            }
            return IMAResult.Success;
        }

        public IMAResult EnumFarmPrinters2(out FarmPrinter[] printers)
        {
            lock (this.sync)
                printers = this.printers.ToArray();
            return IMAResult.Success;
        }

        /// <summary>
        /// Reads the printers of the imported print servers again (uid 0, the whole farm) or checks
        /// a server of the farm, whose drivers the farm keeps itself.
        /// </summary>
        public IMAResult UpdatePrintersForServer(ulong serverUid)
        {
            if (serverUid != 0)
                return FarmUids.Host(this.farm, serverUid) == null ? IMAResult.EntryNotFound : IMAResult.Success;
            lock (this.sync)
            {
                foreach (NetworkPrintServer server in this.printServers.ToArray())
                    Import(server.ServerName);
            }
            return IMAResult.Success;
        }

        /// <summary>Imports a print server of the network with the printers it shares.</summary>
        public IMAResult ConnectNetworkServer(string server, string user, byte[] pwd, string domain)
        {
            lock (this.sync)
            {
                if (PrintServer(server) != null)
                    return IMAResult.InvalidArgument;
                return Import(server) ? IMAResult.Success : IMAResult.DestinationUnreachable;
            }
        }

        public IMAResult DisconnectNetworkServerByName(string server)
        {
            lock (this.sync)
            {
                NetworkPrintServer found = PrintServer(server);
                if (found == null)
                    return IMAResult.EntryNotFound;
                this.printServers.Remove(found);
                this.printers.RemoveAll(p => p.ServerUid == found.ServerUid);
            }
            return IMAResult.Success;
        }

        public IMAResult EnumFarmDrivers(out ImaDriverInfo[] drivers)
        {
            lock (this.sync)
                drivers = this.drivers.Select(d => d.Info()).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The drivers installed on one server of the farm.</summary>
        public IMAResult EnumDrivers(ulong serverUid, out ImaDriverInfo[] drivers)
        {
            FarmHost host = FarmUids.Host(this.farm, serverUid);
            lock (this.sync)
                drivers = host == null ? new ImaDriverInfo[0] : this.drivers.Where(d => d.Hosts.Contains(host.Id)).Select(d => d.Info()).ToArray();
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult QueryAutoReplicateDriversObjects(out AutoReplicatedDriver[] drivers)
        {
            lock (this.sync)
                drivers = this.autoReplicated.ToArray();
            return IMAResult.Success;
        }

        public IMAResult GetDriverInfo2(ulong driverUid, out string name, out byte os)
        {
            lock (this.sync)
            {
                Driver driver = this.drivers.FirstOrDefault(d => d.Uid == driverUid);
                name = driver == null ? String.Empty : driver.Name;
                os = driver == null ? (byte)0 : driver.Platform;
                return driver == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult EnumDosAndWinCEClientPrinters(out ClientPrinterInfo[] printers)
        {
            lock (this.sync)
                printers = this.clientPrinters.ToArray();
            return IMAResult.Success;
        }

        public IMAResult QueryDriverSecurityObjects(out ImaDriverSecurityInfo[] drivers)
        {
            lock (this.sync)
                drivers = this.compatibility.ToArray();
            return IMAResult.Success;
        }

        public IMAResult QueryPrinterMapping(out PrinterMappingInfo[] printers)
        {
            lock (this.sync)
                printers = this.mappings.ToArray();
            return IMAResult.Success;
        }

        public IMAResult EnumNetworkServers(out NetworkPrintServer[] servers)
        {
            lock (this.sync)
                servers = this.printServers.ToArray();
            return IMAResult.Success;
        }

        /// <summary>Reads the printers of an imported print server again.</summary>
        public IMAResult RefreshNetworkServer(ulong uid, string user, byte[] pwd, string domain)
        {
            lock (this.sync)
            {
                NetworkPrintServer server = this.printServers.FirstOrDefault(s => s.ServerUid == uid);
                if (server == null)
                    return IMAResult.EntryNotFound;
                return Import(server.ServerName) ? IMAResult.Success : IMAResult.DestinationUnreachable;
            }
        }

        public IMAResult DeleteClientAutoCreatedPrinters(ulong[] printerUids)
        {
            lock (this.sync)
                return RemoveAll(this.clientPrinters, printerUids, p => p.Uid);
        }

        /// <summary>A client has one printer of a name; every field is needed.</summary>
        public IMAResult AddClientAutoCreatedPrinters(ClientPrinterInfo[] printers)
        {
            lock (this.sync)
            {
                foreach (ClientPrinterInfo printer in printers)
                {
                    if (new[] { printer.ClientName, printer.PrinterName, printer.DriverName, printer.PortName }.Any(String.IsNullOrEmpty))
                        return IMAResult.InvalidArgument;
                    if (this.clientPrinters.Any(p => Same(p.ClientName, printer.ClientName) && Same(p.PrinterName, printer.PrinterName)))
                        return IMAResult.InvalidArgument;
                }
                foreach (ClientPrinterInfo printer in printers)
                {
                    this.clientPrinters.Add(new ClientPrinterInfo
                    {
                        Uid = NewUid(),
                        ClientName = printer.ClientName,
                        PrinterName = printer.PrinterName,
                        DriverName = printer.DriverName,
                        PortName = printer.PortName,
                    });
                }
            }
            return IMAResult.Success;
        }

        public IMAResult RemoveAutoReplicateDriversObject(ulong[] uids)
        {
            lock (this.sync)
                return RemoveAll(this.autoReplicated, uids, d => d.DriverUid);
        }

        /// <summary>
        /// Copies a driver from a server that has it (the source, or any when none is named) to the
        /// target servers, replacing a target's copy only when asked to. Asked to replicate
        /// automatically, it lists the driver (from that source) for replication to every server
        /// and copies it to all of them now.
        /// </summary>
        public IMAResult ReplicateDrivers(ushort options, ulong driverUid, ulong serverUid, ulong[] destUids)
        {
            lock (this.sync)
            {
                Driver driver = this.drivers.FirstOrDefault(d => d.Uid == driverUid);
                FarmHost source = serverUid == 0 ? null : FarmUids.Host(this.farm, serverUid);
                FarmHost[] targets = destUids.Select(uid => FarmUids.Host(this.farm, uid)).ToArray();
                if (driver == null || (serverUid != 0 && source == null) || targets.Any(t => t == null))
                    return IMAResult.EntryNotFound;
                if (source != null ? !driver.Hosts.Contains(source.Id) : driver.Hosts.Count == 0)
                    return IMAResult.EntryNotFound;
                bool overwrite = (options & ReplicateOverwrite) != 0;
                if ((options & ReplicateAutomatically) != 0)
                {
                    if (this.autoReplicated.Any(a => a.DriverName == driverUid && a.ServerUid == serverUid))
                        return IMAResult.InvalidArgument;
                    this.autoReplicated.Add(new AutoReplicatedDriver { DriverUid = NewUid(), DriverName = driverUid, ServerUid = serverUid, Overwrite = overwrite });
                    targets = this.farm.Hosts.ToArray();
                }
                foreach (FarmHost target in targets.Where(t => t.Online))
                    driver.Hosts.Add(target.Id);
            }
            return IMAResult.Success;
        }

        /// <summary>Lists drivers by name as allowed or not on one platform, each name once per platform.</summary>
        public IMAResult AddDriverSecurityObject(bool allowed, byte os, ImaDriverName[] driverNames)
        {
            lock (this.sync)
            {
                if (!KnownPlatform(os) || driverNames.Any(d => String.IsNullOrEmpty(d.DriverName)))
                    return IMAResult.InvalidArgument;
                if (driverNames.Any(d => this.compatibility.Any(c => c.Platform == os && Same(c.DriverName, d.DriverName))))
                    return IMAResult.InvalidArgument;
                foreach (ImaDriverName name in driverNames)
                    this.compatibility.Add(new ImaDriverSecurityInfo { SecurityUid = NewUid(), DriverName = name.DriverName, Allowed = allowed, Platform = os });
            }
            return IMAResult.Success;
        }

        public IMAResult UpdateDriverSecurityObject(ulong uid, bool allowed, string driverName, byte os)
        {
            lock (this.sync)
            {
                ImaDriverSecurityInfo entry = this.compatibility.FirstOrDefault(c => c.SecurityUid == uid);
                if (entry == null)
                    return IMAResult.EntryNotFound;
                if (!KnownPlatform(os) || String.IsNullOrEmpty(driverName))
                    return IMAResult.InvalidArgument;
                if (this.compatibility.Any(c => c != entry && c.Platform == os && Same(c.DriverName, driverName)))
                    return IMAResult.InvalidArgument;
                entry.Allowed = allowed;
                entry.DriverName = driverName;
                entry.Platform = os;
            }
            return IMAResult.Success;
        }

        public IMAResult DeleteDriverSecurityObject(ulong[] uids)
        {
            lock (this.sync)
                return RemoveAll(this.compatibility, uids, c => c.SecurityUid);
        }

        public IMAResult DeletePrinterMapping(ulong[] uids)
        {
            lock (this.sync)
                return RemoveAll(this.mappings, uids, m => m.MappingUid);
        }

        /// <summary>Maps a client's driver to a server driver on one platform, each client driver once per platform.</summary>
        public IMAResult AddPrinterMapping(PrinterMappingCreate[] drivers)
        {
            lock (this.sync)
            {
                foreach (PrinterMappingCreate driver in drivers)
                {
                    IMAResult check = CheckMapping(driver.ClientPrinterName, driver.ServerPrinterName, driver.Platform, 0);
                    if (check.IsError)
                        return check;
                }
                foreach (PrinterMappingCreate driver in drivers)
                    this.mappings.Add(new PrinterMappingInfo { MappingUid = NewUid(), ClientPrinterName = driver.ClientPrinterName, ServerPrinterName = driver.ServerPrinterName, Platform = driver.Platform });
            }
            return IMAResult.Success;
        }

        public IMAResult UpdatePrinterMapping(PrinterMappingInfo driver)
        {
            lock (this.sync)
            {
                PrinterMappingInfo entry = this.mappings.FirstOrDefault(m => m.MappingUid == driver.MappingUid);
                if (entry == null)
                    return IMAResult.EntryNotFound;
                IMAResult check = CheckMapping(driver.ClientPrinterName, driver.ServerPrinterName, driver.Platform, entry.MappingUid);
                if (check.IsError)
                    return check;
                entry.ClientPrinterName = driver.ClientPrinterName;
                entry.ServerPrinterName = driver.ServerPrinterName;
                entry.Platform = driver.Platform;
            }
            return IMAResult.Success;
        }

        /// <summary>The farm's servers that have a driver of that name, on any platform.</summary>
        public IMAResult EnumServersForDriverForAllPlatforms(string driverName, out ImaNode[] servers)
        {
            lock (this.sync)
            {
                Driver[] named = this.drivers.Where(d => Same(d.Name, driverName)).ToArray();
                servers = this.farm.Hosts.Where(h => named.Any(d => d.Hosts.Contains(h.Id))).Select(h => new ImaNode { Uid = h.Uid, Name = h.Name }).ToArray();
                return named.Length == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>Sets a client printer back to not downloaded, so the client gets it again.</summary>
        public IMAResult ResetClientAutoCreatedPrinterByUid(ulong uid)
        {
            lock (this.sync)
            {
                ClientPrinterInfo printer = this.clientPrinters.FirstOrDefault(p => p.Uid == uid);
                if (printer == null)
                    return IMAResult.EntryNotFound;
                printer.Status = 0;
            }
            return IMAResult.Success;
        }

        /// <summary>
        /// The driver that a client's printer of that driver gets in a session on the farm's
        /// servers: the one the farm maps it to, else the universal driver.
        /// </summary>
        internal string SessionDriver(string clientDriver)
        {
            lock (this.sync)
            {
                PrinterMappingInfo mapping = this.mappings.FirstOrDefault(m => m.Platform == ServerPlatform && Same(m.ClientPrinterName, clientDriver));
                return mapping == null ? "Obrotro Universal Printer" : mapping.ServerPrinterName;
            }
        }

        /// <summary>
        /// Reads a print server's printers from the network into the farm (replacing what the farm
        /// had of it) and stamps the time; false when no such print server answers.
        /// </summary>
        private bool Import(string serverName)
        {
            string[][] shared = Network.Where(p => Same(p[0], serverName)).ToArray();
            if (shared.Length == 0)
                return false;
            NetworkPrintServer server = PrintServer(serverName);
            if (server == null)
            {
                server = new NetworkPrintServer { ServerUid = NewUid(), ServerName = shared[0][0] };
                this.printServers.Add(server);
            }
            server.LastUpdated = (ulong)DateTime.UtcNow.ToFileTimeUtc();
            this.printers.RemoveAll(p => p.ServerUid == server.ServerUid);
            foreach (string[] printer in shared)
            {
                Driver driver = Named(printer[2]) ?? AddDriver(printer[2]);
                this.printers.Add(new FarmPrinter
                {
                    PrinterUid = NewUid(),
                    DriverUid = driver.Uid,
                    ServerUid = server.ServerUid,
                    PrinterName = printer[1],
                    DriverName = driver.Name,
                    ServerName = server.ServerName,
                    Location = printer[3],
                    DriverOS = driver.Platform,
                });
            }
            return true;
        }

        private IMAResult CheckMapping(string clientName, string serverName, byte platform, ulong self)
        {
            if (String.IsNullOrEmpty(clientName) || String.IsNullOrEmpty(serverName) || !KnownPlatform(platform))
                return IMAResult.InvalidArgument;
            bool taken = this.mappings.Any(m => m.MappingUid != self && m.Platform == platform && Same(m.ClientPrinterName, clientName));
            return taken ? IMAResult.InvalidArgument : IMAResult.Success;
        }

        private NetworkPrintServer PrintServer(string name)
        {
            return this.printServers.FirstOrDefault(s => Same(s.ServerName, name));
        }

        private void Install(string name, params FarmHost[] hosts)
        {
            AddDriver(name).Hosts.UnionWith(hosts.Select(h => h.Id));
        }

        private Driver AddDriver(string name)
        {
            Driver driver = new Driver { Uid = NewUid(), Name = name, Platform = ServerPlatform };
            this.drivers.Add(driver);
            return driver;
        }

        private Driver Named(string name)
        {
            return this.drivers.FirstOrDefault(d => Same(d.Name, name));
        }

        /// <summary>Removes the entries with those uids, all of which must be there.</summary>
        private static IMAResult RemoveAll<T>(List<T> entries, ulong[] uids, Func<T, ulong> uidOf)
        {
            if (uids.Any(uid => !entries.Any(e => uidOf(e) == uid)))
                return IMAResult.EntryNotFound;
            entries.RemoveAll(e => uids.Contains(uidOf(e)));
            return IMAResult.Success;
        }

        private static bool KnownPlatform(byte platform)
        {
            return platform >= ImaUtil.DriverOSTse40 && platform <= ImaUtil.DriverOSWin2K8X64;
        }

        private static bool Same(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private ulong NewUid()
        {
            return new UID(1, ObjectType, ++this.nextId).Value;
        }

        /// <summary>A printer driver of the farm and the servers (host ids) it is installed on.</summary>
        private sealed class Driver
        {
            public ulong Uid;
            public string Name;
            public byte Platform;
            public readonly HashSet<uint> Hosts = new HashSet<uint>();

            public ImaDriverInfo Info()
            {
                return new ImaDriverInfo { DriverUid = Uid, DriverName = Name, DriverOS = Platform };
            }
        }
    }
}

// Stand-in for the server and zone calls of the XenApp farm's server subsystems (IMFSrv, IComSrv)
// that the server, zone and session-counter jobs make: the settings written to a server (log-on
// mode, edition, ...), the log-on and local-server reads of the server the client is connected to,
// traffic counters from the sessions of each server, memory optimisation savings, the server id
// look-ups and the moves of servers between zones. Declared as the product's interfaces declare
// them; where the product's client marshals a request or reply by hand (send-only request records,
// arrays without a count), a record of this file reads or writes the same bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmServers
    {
        [EventHandler(632, Routing = EventRouting.Best)]
        IMAResult SetServerData(string servers);

        [EventHandler(782, Routing = EventRouting.Best)]
        IMAResult GetServerDataByUid2(IList<ulong> serverUids, out CpsServerData2[] servers);

        [EventHandler(816, Routing = EventRouting.Best)]
        IMAResult SetLogonControlMode(IList<HostId> hostList, byte logonMode, bool localHostOnly, out IList<uint> resultStatusList);

        [EventHandler(817, Routing = EventRouting.Best)]
        IMAResult GetLogonControlMode(IList<HostId> hostList, out IList<byte> logonModeList, out IList<uint> resultStatusList);

        [EventHandler(819, Routing = EventRouting.Local)]
        IMAResult GetPcmMode(out byte pcmMode);

        [EventHandler(210, Routing = EventRouting.Local)]
        IMAResult QueryEnableLogOnLocal(out bool enabled);

        [EventHandler(543, Routing = EventRouting.Local)]
        IMAResult QueryLocalServerProductFeature(out string edition);

        [EventHandler(512, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetSmcServerCounters(HostId hostId, SmcServerCountersQuery req, out SmcServerCountersResponse smc);

        [EventHandler(533, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetSmcSessionCounters(HostId hostId, SmcSessionCountersQuery req, out SmcSessionCountersResponse smc);

        [EventHandler(536, Routing = EventRouting.ByHostIdParam)]
        IMAResult SetSmcBandwidthLimits(HostId hostId, SmcSessionBandwidthQuery req);

        [EventHandler(605, Routing = EventRouting.ByHostIdParam)]
        IMAResult MemoryOptSaving(HostId hostId, out string savings);
    }

    internal partial interface IFarmCommonServers
    {
        // IMA_EVENT_GET_SID_BY_HID
        [EventHandler(0x0035, Routing = EventRouting.Best)]
        IMAResult GetServerIdByHostId(uint hostId, ushort prodType, out ulong serverId);

        // IMA_EVENT_BATCH_UIDMAP_COMMON_TO_PRODUCT (count, type, then count ids each way)
        [EventHandler(0x0075)]
        IMAResult BatchCommonIdToProductId(CommonIdBatch commonUids, out UidRun productIds);

        // IMA_EVENT_CHANGE_ZONE_FOR_HOSTS
        [EventHandler(0x0076, Routing = EventRouting.Best)]
        IMAResult ChangeZoneForHosts(string zoneName, ZoneMembers hosts);

        [EventHandler(0x0109, Routing = EventRouting.Best)]
        IMAResult CalculateChangeZoneWarnings(string zoneName, string[] hostNames, out string[] emptyZones, out string[] noControllerZones);
    }

    internal sealed partial class ServerService
    {
        /// <summary>The element of the server XML that holds the log-on mode (LogonControlMode).</summary>
        private const string LogonControlElement = "LogonControl";

        /// <summary>The settings written to each server (element name and text), by host id.</summary>
        private readonly Dictionary<uint, Dictionary<string, string>> serverSettings = new Dictionary<uint, Dictionary<string, string>>();

        /// <summary>
        /// Writes settings to servers: Servers/Server elements, each naming its server first
        /// (ServerName or ServerUID), then one element per setting, named as the server record's
        /// field (LogonControl for the log-on mode). A server's settings are all kept or, when one
        /// does not fit its field, none.
        /// </summary>
        public IMAResult SetServerData(string servers)
        {
            XElement root;
            try
            {
                root = XElement.Parse(servers ?? String.Empty);
            }
            catch (XmlException)
            {
                return IMAResult.InvalidArgument;
            }
            foreach (XElement server in root.Elements("Server"))
            {
                List<XElement> fields = server.Elements().ToList();
                FarmHost host = fields.Count == 0 ? null : HostNamedBy(fields[0]);
                if (host == null)
                    return IMAResult.EntryNotFound;
                CpsServerData2 check = new CpsServerData2();
                foreach (XElement field in fields.Skip(1))
                {
                    if (!Apply(check, field.Name.LocalName, field.Value))
                        return IMAResult.InvalidArgument;
                }
                foreach (XElement field in fields.Skip(1))
                    Write(host, field.Name.LocalName, field.Value);
            }
            return IMAResult.Success;
        }

        /// <summary>One record per UID, in order, each with its own result.</summary>
        public IMAResult GetServerDataByUid2(IList<ulong> serverUids, out CpsServerData2[] servers)
        {
            servers = serverUids.Select(uid =>
            {
                FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Uid == uid);
                return host == null ? new CpsServerData2 { ServerUid = uid, Result = (uint)IMAResult.EntryNotFound.Value } : ToServerData(host);
            }).ToArray();
            return IMAResult.Success;
        }

        public IMAResult SetLogonControlMode(IList<HostId> hostList, byte logonMode, bool localHostOnly, out IList<uint> resultStatusList)
        {
            resultStatusList = hostList.Select(id =>
            {
                FarmHost host = this.farm.HostForId(id);
                if (host == null || (localHostOnly && host != this.farm.ConnectedHost))
                    return (uint)IMAResult.EntryNotFound.Value;
                Write(host, LogonControlElement, logonMode.ToString(CultureInfo.InvariantCulture));
                return (uint)IMAResult.Success.Value;
            }).ToList();
            return IMAResult.Success;
        }

        public IMAResult GetLogonControlMode(IList<HostId> hostList, out IList<byte> logonModeList, out IList<uint> resultStatusList)
        {
            FarmHost[] hosts = hostList.Select(id => this.farm.HostForId(id)).ToArray();
            logonModeList = hosts.Select(h => h == null ? (byte)0 : ToServerData(h).LogonControlMode).ToList();
            resultStatusList = hosts.Select(h => (uint)(h == null ? IMAResult.EntryNotFound : IMAResult.Success).Value).ToList();
            return IMAResult.Success;
        }

        public IMAResult GetPcmMode(out byte pcmMode)
        {
            pcmMode = ToServerData(ImaFarm.ServingHost).PcmMode;
            return IMAResult.Success;
        }

        public IMAResult QueryEnableLogOnLocal(out bool enabled)
        {
            enabled = ToServerData(ImaFarm.ServingHost).EnableLogOn;
            return IMAResult.Success;
        }

        public IMAResult QueryLocalServerProductFeature(out string edition)
        {
            edition = ToServerData(ImaFarm.ServingHost).CpsEdition;
            return IMAResult.Success;
        }

        /// <summary>The traffic of a server: the sum of its sessions' counters.</summary>
        public IMAResult GetSmcServerCounters(HostId hostId, SmcServerCountersQuery req, out SmcServerCountersResponse smc)
        {
            FarmHost host = this.farm.HostForId(hostId);
            smc = host == null ? new SmcServerCountersResponse() : this.farm.Sessions.ServerTraffic(host);
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult GetSmcSessionCounters(HostId hostId, SmcSessionCountersQuery req, out SmcSessionCountersResponse smc)
        {
            FarmHost host = this.farm.HostForId(hostId);
            smc = host == null ? null : this.farm.Sessions.Traffic(host, req.SessionId);
            if (smc == null)
            {
                smc = new SmcSessionCountersResponse();
                return IMAResult.EntryNotFound;
            }
            return IMAResult.Success;
        }

        /// <summary>Caps a session's bandwidth (kilobits per second; 0 is no cap).</summary>
        public IMAResult SetSmcBandwidthLimits(HostId hostId, SmcSessionBandwidthQuery req)
        {
            FarmHost host = this.farm.HostForId(hostId);
            if (req.Bandwidth > UInt32.MaxValue)
                return IMAResult.InvalidArgument;
            return host != null && this.farm.Sessions.SetBandwidthCap(host, req.SessionId, (uint)req.Bandwidth)
                ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        /// <summary>
        /// What memory optimisation saved on a server at its last run, as program@kilobytes
        /// entries separated by '$'.
        /// </summary>
        public IMAResult MemoryOptSaving(HostId hostId, out string savings)
        {
            FarmHost host = this.farm.HostForId(hostId);
            savings = host == null ? String.Empty : String.Format(CultureInfo.InvariantCulture,
                "explorer.exe@{0}$calc.exe@{1}$notepad.exe@0", 1800 + 120 * host.Id, 240 * host.Id);
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>
        /// A server record (the product's CpsServerData2, CpsServerDataExt, ...) with the settings
        /// written to its server in place: each setting sets the field of its name, case aside.
        /// </summary>
        internal T WithSettings<T>(FarmHost host, T record)
        {
            lock (this.serverSettings)
            {
                Dictionary<string, string> written;
                if (this.serverSettings.TryGetValue(host.Id, out written))
                {
                    foreach (KeyValuePair<string, string> setting in written)
                        Apply(record, setting.Key, setting.Value);
                }
            }
            return record;
        }

        private void Write(FarmHost host, string name, string value)
        {
            lock (this.serverSettings)
            {
                Dictionary<string, string> written;
                if (!this.serverSettings.TryGetValue(host.Id, out written))
                    this.serverSettings[host.Id] = written = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                written[name] = value;
            }
        }

        /// <summary>
        /// Sets the record's field that a setting names; false when the value does not fit the
        /// field. A setting that names no field of the record leaves it as it is.
        /// </summary>
        private static bool Apply(object record, string name, string value)
        {
            if (String.Equals(name, LogonControlElement, StringComparison.OrdinalIgnoreCase))
                name = "LogonControlMode";
            PropertyInfo field = record.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field == null)
                return true;
            try
            {
                // Flags are written as 1 or 0.
                object converted = field.PropertyType == typeof(bool)
                    ? (object)(value == "1" || String.Equals(value, "true", StringComparison.OrdinalIgnoreCase))
                    : Convert.ChangeType(value, field.PropertyType, CultureInfo.InvariantCulture);
                field.SetValue(record, converted, null);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                return false;
            }
        }

        private FarmHost HostNamedBy(XElement id)
        {
            ulong uid;
            if (id.Name.LocalName == "ServerName")
                return this.farm.HostForName(id.Value);
            if (id.Name.LocalName == "ServerUID" && UInt64.TryParse(id.Value, NumberStyles.None, CultureInfo.InvariantCulture, out uid))
                return this.farm.Hosts.FirstOrDefault(h => h.Uid == uid);
            return null;
        }
    }

    internal sealed partial class CommonServerService
    {
        /// <summary>
        /// The id of a server of the farm as one kind of server object: common server or
        /// (product) server. Both name the server by its host id.
        /// </summary>
        public IMAResult GetServerIdByHostId(uint hostId, ushort prodType, out ulong serverId)
        {
            FarmHost host = IsServerType(prodType) ? this.farm.Hosts.FirstOrDefault(h => h.Id == hostId) : null;
            serverId = host == null ? 0 : new UID((ushort)host.Id, prodType, host.Id).Value;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>
        /// The product ids (this farm's servers are of the server type) of the servers that
        /// common ids name; an id that names no server of the farm maps to 0.
        /// </summary>
        public IMAResult BatchCommonIdToProductId(CommonIdBatch commonUids, out UidRun productIds)
        {
            productIds = new UidRun { Uids = new ulong[0] };
            if (commonUids.ProductType != ImaUtil.ImaObjectMFServer)
                return IMAResult.InvalidArgument;
            productIds.Uids = commonUids.Uids.Select(uid =>
            {
                FarmHost host = IsServerType(ImaUtil.GetTypeFromUid(uid))
                    ? this.farm.Hosts.FirstOrDefault(h => h.Id == ImaUtil.GetHostIdFromUid(uid) && h.Id == ImaUtil.GetIdFromUid(uid))
                    : null;
                return host == null ? 0 : host.Uid;
            }).ToArray();
            return IMAResult.Success;
        }

        /// <summary>Moves servers to a zone (created when new) with the election rankings given.</summary>
        public IMAResult ChangeZoneForHosts(string zoneName, ZoneMembers hosts)
        {
            if (String.IsNullOrEmpty(zoneName))
                return IMAResult.InvalidArgument;
            return this.farm.ChangeZone(zoneName, hosts.Names, hosts.Rankings) ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        public IMAResult CalculateChangeZoneWarnings(string zoneName, string[] hostNames, out string[] emptyZones, out string[] noControllerZones)
        {
            return this.farm.ZoneChangeWarnings(zoneName, hostNames, out emptyZones, out noControllerZones)
                ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        private static bool IsServerType(ushort type)
        {
            return type == ImaUtil.ImaObjectCommonServer || type == ImaUtil.ImaObjectMFServer;
        }
    }

    public sealed partial class ImaFarm
    {
        /// <summary>This machine's own server: the one a client reaches when it names none.</summary>
        internal FarmHost LocalHost
        {
            get { return HostForName(Environment.MachineName); }
        }

        internal SessionService Sessions
        {
            get { return (SessionService)this.services[SubSystemId.Sessions]; }
        }

        /// <summary>
        /// Moves servers to a zone with new election rankings, and elects the masters of the zones
        /// they left and joined; a zone left without servers is gone, a new zone name makes a
        /// zone. False when a name is no server of the farm.
        /// </summary>
        internal bool ChangeZone(string zoneName, string[] hostNames, byte[] rankings)
        {
            lock (this.sync)
            {
                FarmHost[] moving = hostNames.Select(FindHost).ToArray();
                if (moving.Any(h => h == null) || rankings.Length != moving.Length)
                    return false;
                string zone = this.zoneMasters.Keys.FirstOrDefault(z => String.Equals(z, zoneName, StringComparison.OrdinalIgnoreCase)) ?? zoneName;
                List<string> changed = moving.Select(h => h.Zone).Concat(new[] { zone }).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                for (int i = 0; i < moving.Length; i++)
                {
                    moving[i].Zone = zone;
                    moving[i].Ranking = rankings[i];
                }
                foreach (string name in changed)
                {
                    FarmHost member = this.hosts.FirstOrDefault(h => String.Equals(h.Zone, name, StringComparison.OrdinalIgnoreCase));
                    if (member == null)
                    {
                        this.zoneMasters.Remove(name);
                        continue;
                    }
                    this.zoneMasters[name] = member.Name;
                    ForceElection(name);
                }
                return true;
            }
        }

        /// <summary>
        /// What moving servers to a zone would leave behind: the zones with no server left, and
        /// those whose servers may none of them be elected master. False when a name is no server
        /// of the farm.
        /// </summary>
        internal bool ZoneChangeWarnings(string zoneName, string[] hostNames, out string[] emptyZones, out string[] noControllerZones)
        {
            lock (this.sync)
            {
                emptyZones = noControllerZones = new string[0];
                FarmHost[] moving = hostNames.Select(FindHost).ToArray();
                if (moving.Any(h => h == null))
                    return false;
                List<IGrouping<string, FarmHost>> after = this.hosts
                    .GroupBy(h => moving.Contains(h) ? zoneName : h.Zone, StringComparer.OrdinalIgnoreCase).ToList();
                emptyZones = this.zoneMasters.Keys.Where(z => !after.Any(g => String.Equals(g.Key, z, StringComparison.OrdinalIgnoreCase))).ToArray();
                noControllerZones = after.Where(g => g.All(h => h.Ranking >= (byte)MasterRanking.DoNotBecomeMaster)).Select(g => g.Key).ToArray();
                return true;
            }
        }
    }

    /// <summary>SmcServerCountersRequest as the farm reads it: two fixed words.</summary>
    internal sealed class SmcServerCountersQuery : ICustomMarshalledType
    {
        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            reader.ReadUInt();
            reader.ReadUInt();
        }
    }

    /// <summary>SmcSessionCountersRequest as the farm reads it: session id, length, message type.</summary>
    internal sealed class SmcSessionCountersQuery : ICustomMarshalledType
    {
        public uint SessionId { get; private set; }

        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            SessionId = reader.ReadUInt();
            reader.ReadUInt();
            reader.ReadUInt();
        }
    }

    /// <summary>
    /// SmcSessionBandwidthRequest as the farm reads it: session id, length, message type, client
    /// name, bandwidth.
    /// </summary>
    internal sealed class SmcSessionBandwidthQuery : ICustomMarshalledType
    {
        public uint SessionId { get; private set; }

        public ulong Bandwidth { get; private set; }

        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            SessionId = reader.ReadUInt();
            reader.ReadUInt();
            reader.ReadUInt();
            reader.ReadString();
            Bandwidth = reader.ReadULong();
        }
    }

    /// <summary>The request of BatchCommonIdToProductId: count, product type, then count ids.</summary>
    internal sealed class CommonIdBatch : ICustomMarshalledType
    {
        public ushort ProductType { get; private set; }

        public ulong[] Uids { get; private set; }

        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            uint count = reader.ReadUInt();
            ProductType = reader.ReadUShort();
            Uids = new ulong[count];
            for (int i = 0; i < count; i++)
                Uids[i] = reader.ReadULong();
        }
    }

    /// <summary>Ids written one after another with no count (the caller knows how many).</summary>
    internal sealed class UidRun : ICustomMarshalledType
    {
        public ulong[] Uids { get; set; }

        public void Marshal(MessageWriter writer)
        {
            foreach (ulong uid in Uids)
                writer.Write(uid);
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The servers of ChangeZoneForHosts: their names, then one ranking byte per name with no
    /// count.
    /// </summary>
    internal sealed class ZoneMembers : ICustomMarshalledType
    {
        public string[] Names { get; private set; }

        public byte[] Rankings { get; private set; }

        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            Names = reader.Read<string[]>();
            Rankings = reader.ReadByteArray(Names.Length);
        }
    }
}

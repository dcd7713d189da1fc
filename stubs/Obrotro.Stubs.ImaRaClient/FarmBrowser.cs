// Stand-in for the browser subsystem (IBrowser) of the XenApp farm behind the native remote
// access client: the farm's browser settings (responding to data collectors and remote access
// servers, client local time) and each server's browser listeners, held in memory. Only the calls
// that the farm and server configuration jobs make are served, declared as the product's IBrowser
// (044) declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IBrowser (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Browser)]
    internal partial interface IFarmBrowser
    {
        [EventHandler(0x1a, Routing = EventRouting.Best)]
        IMAResult GetBrowserServerData(ulong[] serverUids, out DcpsBrowserSrvData[] settings);

        [EventHandler(5, Routing = EventRouting.Best)]
        IMAResult SetServerSetting(ulong serverUid, bool disableUdp, bool disableIpx, bool disableNetBios, bool respondToBroadcasts);

        [EventHandler(3, Routing = EventRouting.Best)]
        IMAResult GetFarmSetting(out bool enabled, out bool rass, out bool legacy);

        [EventHandler(1, Routing = EventRouting.Best)]
        IMAResult SetFarmSetting(bool enabled, bool rass, bool legacy);

        [EventHandler(20, Routing = EventRouting.Best)]
        IMAResult GetPerUserTimeZoneSettings(out bool enabled, out bool legacy);

        [EventHandler(0x16, Routing = EventRouting.Best)]
        IMAResult SetPerUserTimeZoneSettings(bool enabled, bool legacy);
    }

    internal sealed partial class BrowserService : SubSystem, IFarmBrowser
    {
        private readonly ImaFarm farm;
        private readonly Dictionary<uint, DcpsBrowserSrvData> servers = new Dictionary<uint, DcpsBrowserSrvData>();
        private bool respondToCollectors = true, respondToRas, multipleFarmNames;
        private bool clientLocalTime = true, noTimeEstimation;

        public BrowserService(ImaFarm farm)
        {
            this.farm = farm;
        }

        /// <summary>One record per server uid, in order, each with its own result.</summary>
        public IMAResult GetBrowserServerData(ulong[] serverUids, out DcpsBrowserSrvData[] settings)
        {
            lock (this.servers)
            {
                settings = serverUids.Select(uid =>
                {
                    FarmHost host = FarmUids.Host(this.farm, uid);
                    if (host == null)
                        return new DcpsBrowserSrvData { ServerUid = uid, Result = (uint)IMAResult.EntryNotFound.Value };
                    DcpsBrowserSrvData data = Server(host);
                    return new DcpsBrowserSrvData { ServerUid = uid, DisableTcp = data.DisableTcp, DisableIpx = data.DisableIpx, DisableNetBios = data.DisableNetBios, RespondToBroadcasts = data.RespondToBroadcasts };
                }).ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult SetServerSetting(ulong serverUid, bool disableUdp, bool disableIpx, bool disableNetBios, bool respondToBroadcasts)
        {
            FarmHost host = FarmUids.Host(this.farm, serverUid);
            if (host == null)
                return IMAResult.EntryNotFound;
            lock (this.servers)
            {
                DcpsBrowserSrvData data = Server(host);
                data.DisableTcp = disableUdp;
                data.DisableIpx = disableIpx;
                data.DisableNetBios = disableNetBios;
                data.RespondToBroadcasts = respondToBroadcasts;
            }
            return IMAResult.Success;
        }

        public IMAResult GetFarmSetting(out bool enabled, out bool rass, out bool legacy)
        {
            lock (this.servers)
            {
                enabled = this.respondToCollectors;
                rass = this.respondToRas;
                legacy = this.multipleFarmNames;
            }
            return IMAResult.Success;
        }

        public IMAResult SetFarmSetting(bool enabled, bool rass, bool legacy)
        {
            lock (this.servers)
            {
                this.respondToCollectors = enabled;
                this.respondToRas = rass;
                this.multipleFarmNames = legacy;
            }
            return IMAResult.Success;
        }

        public IMAResult GetPerUserTimeZoneSettings(out bool enabled, out bool legacy)
        {
            lock (this.servers)
            {
                enabled = this.clientLocalTime;
                legacy = this.noTimeEstimation;
            }
            return IMAResult.Success;
        }

        public IMAResult SetPerUserTimeZoneSettings(bool enabled, bool legacy)
        {
            lock (this.servers)
            {
                this.clientLocalTime = enabled;
                this.noTimeEstimation = legacy;
            }
            return IMAResult.Success;
        }

        /// <summary>A server listens on TCP/UDP only and does not answer broadcasts, until set otherwise.</summary>
        private DcpsBrowserSrvData Server(FarmHost host)
        {
            DcpsBrowserSrvData data;
            if (!this.servers.TryGetValue(host.Id, out data))
            {
                data = new DcpsBrowserSrvData { ServerUid = host.Uid, DisableIpx = true, DisableNetBios = true };
                this.servers[host.Id] = data;
            }
            return data;
        }
    }
}

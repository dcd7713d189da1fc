/*
 * Declares the browser subsystem's operations, each tied by its attribute to a numeric event code
 * and routed with the Best option. Every call returns an IMAResult and passes data back through
 * out parameters.
 */
namespace Obrotro.IMA.SubSystems
{
    using System;
    using System.Runtime.CompilerServices;

    [SubSystemInterface(SubSystemId.Browser)]
    public interface IBrowser
    {
        [EventHandler(0x1a, Routing=EventRouting.Best)]
        IMAResult GetBrowserServerData(ulong[] serverUids, out DcpsBrowserSrvData[] settings);
        [EventHandler(5, Routing=EventRouting.Best)]
        IMAResult SetServerSetting(ulong serverUid, bool disableUdp, bool disableIpx, bool disableNetBios, bool respondToBroadcasts);
        /// <summary>
        /// Reads and writes of one setting use separate codes: GetFarmSetting is 3 and
        /// SetFarmSetting is 1. GetPerUserTimeZoneSettings is 20 (0x14) and its setter is 0x16.
        /// </summary>
        [EventHandler(3, Routing=EventRouting.Best)]
        IMAResult GetFarmSetting(out bool enabled, out bool rass, out bool legacy);
        [EventHandler(1, Routing=EventRouting.Best)]
        IMAResult SetFarmSetting(bool enabled, bool rass, bool legacy);
        [EventHandler(20, Routing=EventRouting.Best)]
        IMAResult GetPerUserTimeZoneSettings(out bool enabled, out bool legacy);
        [EventHandler(0x16, Routing=EventRouting.Best)]
        IMAResult SetPerUserTimeZoneSettings(bool enabled, bool legacy);
    }
}

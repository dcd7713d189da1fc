/*
 * Declares three server subsystem operations: reading and writing LS settings (host, port and
 * inherit flag) and logging off a session.
 */
using System;

namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.MFServer)]
    public interface IMetaFrameServer
    {        
        /// <summary>
        /// Returns void, so its results arrive only through the out parameters.
        /// </summary>
        [EventHandler((ushort)514, Routing = EventRouting.Explicit)]
        void GetLSSettings(HostId dest, bool targetIsFarm, out bool inherit, out string host, out uint port, bool readFromLHC);

        [EventHandler((ushort)516, Routing = EventRouting.Best)]
        IMAResult SetLSSettings(bool targetIsFarm, string hostName, uint licensePortNumber, bool inherit);

        [EventHandler((ushort)530, Routing = EventRouting.Best)]
        IMAResult WSCLogoffSession(HostId dest, UInt32 sessionId, String userName, String clientName);
    }
}

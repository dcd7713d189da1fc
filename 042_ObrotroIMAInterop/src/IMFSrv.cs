/*
 * Declares the call contract for the MFServer subsystem. Each method carries a numeric event
 * identifier and a routing mode, returns an IMAResult status, and passes data back only through
 * out parameters. The two routing modes match the parameter lists: every ByHostIdParam method
 * takes a HostId first, and no Best method takes one. Most farm settings come as Get/Set pairs in
 * which the getter takes a readFromLhc flag and the setter takes the same values back as inputs.
 * The identifiers are distinct within this interface, but some (36, 640, 777) also appear in the
 * other interfaces under different subsystem ids.
 */
using Obrotro.IMA;
using System.Collections.Generic;
using System;

namespace Obrotro.IMA.Interop
{
    #region Interface
    /// <summary>
    /// When adding a method, pick an event identifier not already used in this list.
    /// </summary>
    [SubSystemInterface(SubSystemId.MFServer)]
    public interface IMFSrv
    {
        /// <summary>
        /// The source flag here is named usePS rather than readFromLhc, and the setter takes back
        /// only the byte mode.
        /// </summary>
        [EventHandler(244, Routing = EventRouting.Best)]
        IMAResult GetPNEnumMode(bool usePS, out byte enumMode);

        [EventHandler(246, Routing = EventRouting.Best)]
        IMAResult SetPNEnumMode(byte enumMode);

        /// <summary>
        /// GetUidByName and GetNameByUid are inverse lookups over the same ulong server uid. A name
        /// resolved here can feed uid-keyed calls below such as EnableLogOn or GetServerDataByUid.
        /// </summary>
        [EventHandler(12, Routing = EventRouting.Best)]
        IMAResult GetUidByName(string name, out ulong uid);

        [EventHandler(14, Routing = EventRouting.Best)]
        IMAResult GetNameByUid(ulong serverUid, out string serverName);

        /// <summary>
        /// This farm-wide listing takes a list of server uids and is routed Best.
        /// GetServerSessionsWSInfo below returns the same WinstationInfo element type but targets
        /// one host through its HostId.
        /// </summary>
        [EventHandler(622, Routing = EventRouting.Best)]
        IMAResult GetServersInFarmSessionsWSInfo(IList<ulong> serverUids, out IList<WinstationInfo> sessions);

        [EventHandler(624, Routing = EventRouting.Best)]
        IMAResult GetServersInFarmSessionsWSClientInfo(IList<ulong> serverUids, out IList<WinstationClientInfo> sessions);

        /// <summary>
        /// The 3 and 4 variants return different element types, ImaSession2 and ImaSession3. The
        /// method suffix is one higher than the suffix on its element type, so match by type, not
        /// by number.
        /// </summary>
        [EventHandler(214, Routing = EventRouting.ByHostIdParam)]
        IMAResult EnumerateAllSessionsInfo3(HostId hostId, out ImaSession2[] sessions);

        [EventHandler(36, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetSessionInformation(HostId hostId, uint sessionId, byte infoType, out ImaSessionInformation session);

        [EventHandler(621, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetServerSessionsWSInfo(HostId hostId, out IList<WinstationInfo> sessions);

        /// <summary>
        /// Besides the host, this takes a session id and a getOneSession flag, but the result is
        /// still a list.
        /// </summary>
        [EventHandler(623, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetServerSessionsWSClientInfo(HostId hostId, uint sessionId, bool getOneSession, out IList<WinstationClientInfo> sessions);

        /// <summary>
        /// Unlike the per-host session calls, this has no HostId and is routed Best. Its only
        /// session argument is the xmlSessions string, title, message, style and timeout are plain
        /// values, and statuses come back as a list of uint.
        /// </summary>
        [EventHandler(777, Routing = EventRouting.Best)]
        IMAResult BatchSessionsOperation(uint operation, string xmlSessions, string title, string message, uint style, uint timeout, out IList<uint> results);

        [EventHandler(97, Routing = EventRouting.ByHostIdParam)]
        IMAResult AdminToolGetSessionStatus(HostId hostId, uint sessionId, string userName, string clientName, out ImaSessionStatus session);

        /// <summary>
        /// targetSessionId comes before sourceSessionId and both are uint, so swapped arguments
        /// still compile. The password is a byte array, not a string.
        /// </summary>
        [EventHandler(50, Routing = EventRouting.ByHostIdParam)]
        IMAResult ConnectSession(HostId hostId, uint targetSessionId, uint sourceSessionId, string userName, string clientName, byte[] pwd, bool wait);

        /// <summary>
        /// This returns one total for the farm. GetSessionCountForServersInFarm below takes a uid
        /// list and returns a list of counts.
        /// </summary>
        [EventHandler(619, Routing = EventRouting.Best)]
        IMAResult GetFarmSessionCount(out uint count);

        [EventHandler(620, Routing = EventRouting.Best)]
        IMAResult GetSessionCountForServersInFarm(IList<ulong> serverUids, out IList<uint> count);

        [EventHandler(591, Routing = EventRouting.ByHostIdParam)]
        IMAResult EnumerateAllSessionsInfo4(HostId hostId, out ImaSession3[] sessions);

        /// <summary>
        /// Four lookups return server data keyed by uid or by name, in a plain CpsServerData or an
        /// Ext form. GetServerDataByName2 further down adds a CpsServerData2 form that has no
        /// uid-keyed counterpart here.
        /// </summary>
        [EventHandler(626, Routing = EventRouting.Best)]
        IMAResult GetServerDataByUid(IList<ulong> serverUids, out CpsServerData[] servers);

        [EventHandler(627, Routing = EventRouting.Best)]
        IMAResult GetServerDataByName(IList<string> serverNames, out CpsServerData[] servers);

        [EventHandler(629, Routing = EventRouting.Best)]
        IMAResult GetServerDataByUidExt(IList<ulong> serverUids, out CpsServerDataExt[] servers);

        [EventHandler(630, Routing = EventRouting.Best)]
        IMAResult GetServerDataByNameExt(IList<string> serverNames, out CpsServerDataExt[] servers);

        /// <summary>
        /// The write side takes a single string rather than the typed arrays the readers return.
        /// </summary>
        [EventHandler(632, Routing = EventRouting.Best)]
        IMAResult SetServerData(string servers);

        /// <summary>
        /// Product level is queried for a list of server uids, and this interface has no matching
        /// setter.
        /// </summary>
        [EventHandler(547, Routing = EventRouting.Best)]
        IMAResult QueryServerProductLevel2(IList<ulong> serverUids, out MFProductLevelInfo2[] prodInfo);

        [EventHandler(28, Routing = EventRouting.Best)]
        IMAResult EnableLogOn(ulong uid, bool enable);

        [EventHandler(783, Routing = EventRouting.Best)]
        IMAResult GetServerDataByName2(IList<string> serverNames, out CpsServerData2[] servers);

        /// <summary>
        /// The getter picks its source with readFromLhc, and SetWebAccessSettings takes the two
        /// flags back in the order the getter returns them.
        /// </summary>
        [EventHandler(597, Routing = EventRouting.Best)]
        IMAResult GetWebAccessSettings(bool readFromLhc, out bool requireTicket, out bool requireMalibu);

        [EventHandler(596, Routing = EventRouting.Best)]
        IMAResult SetWebAccessSettings(bool requireTicket, bool requireMalibu);

        /// <summary>
        /// userSessionLimit is a signed int. The setter takes limit, logging flag and admin flag in
        /// the getter's order.
        /// </summary>
        [EventHandler(178, Routing = EventRouting.Best)]
        IMAResult GetMaxUserSessionLimit(bool readFromLhc, out int userSessionLimit, out bool loggingEnabled, out bool adminCheck);

        [EventHandler(180, Routing = EventRouting.Best)]
        IMAResult SetMaxUserSessionLimit(int userSessionLimit, bool loggingEnabled, bool adminCheck);

        [EventHandler(576, Routing = EventRouting.Best)]
        IMAResult GetFarmMemoryOptSetting(bool readFromLhc, out bool enabled);

        [EventHandler(577, Routing = EventRouting.Best)]
        IMAResult SetFarmMemoryOptSetting(bool enabled);

        [EventHandler(580, Routing = EventRouting.Best)]
        IMAResult GetMemoryOptExclusionList(bool readFromLhc, out string[] files);

        [EventHandler(581, Routing = EventRouting.Best)]
        IMAResult SetMemoryOptExclusionList(string[] files);
        
        /// <summary>
        /// The schedule is four separate bytes: hour, minute, task type and task data. The setter
        /// takes them in the same order.
        /// </summary>
        [EventHandler(582, Routing = EventRouting.Best)]
        IMAResult GetMemoryOptSchedule(bool readFromLhc, out byte startHour, out byte startMinute, out byte taskType, out byte taskData);

        [EventHandler(583, Routing = EventRouting.Best)]
        IMAResult SetMemoryOptSchedule(byte startHour, byte startMinute, byte taskType, byte taskData);        

        [EventHandler(787, Routing = EventRouting.Best)]
        IMAResult GetCpuMgmtFarmLevel(bool readFromLhc, out byte level);

        [EventHandler(788, Routing = EventRouting.Best)]
        IMAResult SetCpuMgmtFarmLevel(byte level);

        /// <summary>
        /// The getter has a 2 suffix but its setter SetDnsAddressResolutionMode does not. The
        /// shadow merge and Cgp pairs below have the same mismatch, so pair them by name stem.
        /// </summary>
        [EventHandler(769, Routing = EventRouting.Best)]
        IMAResult GetDnsAddressResolutionMode2(bool readFromLhc, out bool mode);

        [EventHandler(174, Routing = EventRouting.Best)]
        IMAResult SetDnsAddressResolutionMode(bool mode);

        /// <summary>
        /// The source flag here is readFromPS, not readFromLhc.
        /// </summary>
        [EventHandler(206, Routing = EventRouting.Best)]
        IMAResult GetPreferredNdsTree(bool readFromPS, out string tree);

        [EventHandler(204, Routing = EventRouting.Best)]
        IMAResult SetPreferredNdsTree(string tree);

        [EventHandler(770, Routing = EventRouting.Best)]
        IMAResult GetShadowPolicyMergeSetting2(bool readFromLhc, out bool mode);

        [EventHandler(612, Routing = EventRouting.Best)]
        IMAResult SetShadowPolicyMergeSetting(bool mode);

        [EventHandler(771, Routing = EventRouting.Best)]
        IMAResult GetCgpConfig2(bool readFromLhc, out bool enabled, out ushort port, out uint timeout);

        [EventHandler(539, Routing = EventRouting.Best)]
        IMAResult SetCgpConfig(bool enabled, ushort port, uint timeout);

        [EventHandler(640, Routing = EventRouting.Best)]
        IMAResult GetLogRadeAppEvents(bool readFromLhc, out bool enabled);

        [EventHandler(637, Routing = EventRouting.Best)]
        IMAResult SetLogRadeAppEvents(bool enabled);

        [EventHandler(641, Routing = EventRouting.Best)]
        IMAResult GetTrustRadeClient(bool readFromLhc, out bool enabled);

        [EventHandler(638, Routing = EventRouting.Best)]
        IMAResult SetTrustRadeClient(bool enabled);

        /// <summary>
        /// Ranges have no setter. They are added one at a time through AddVipRange, which returns a
        /// ulong uid, and removed by uid through RemoveVipRange. SetVipLoggingInFarm changes only
        /// the logging flag.
        /// </summary>
        [EventHandler(556, Routing = EventRouting.Best)]
        IMAResult GetVipSettingsInFarm(out ImaVipRange[] ranges, out bool logging);

        [EventHandler(560, Routing = EventRouting.Best)]
        IMAResult SetVipLoggingInFarm(bool logging);

        /// <summary>
        /// The setter takes both process arrays in one call, in the order the getter returns them.
        /// </summary>
        [EventHandler(563, Routing = EventRouting.Best)]
        IMAResult GetVipProcessesInFarm(out string[] vipProcs, out string[] lbkProcs);

        [EventHandler(564, Routing = EventRouting.Best)]
        IMAResult SetVipProcessesInFarm(string[] vipProcs, string[] lbkProcs);

        /// <summary>
        /// In the calls from here to SetSpeedFlashInfo, some settings are scoped by a server name
        /// string and others by an isFarm flag. In each pair the getter returns an inherit flag
        /// that the setter takes back.
        /// </summary>
        [EventHandler(167, Routing = EventRouting.Best)]
        IMAResult GetAutoReconnectInfo(string server, out bool inherit, out bool enabled, out bool logging, out uint limit);

        [EventHandler(169, Routing = EventRouting.Best)]
        IMAResult SetAutoReconnectInfo(string server, bool inherit, bool enabled, bool logging, uint limit);

        /// <summary>
        /// Setter parameters follow the getter's out order exactly, eight values after isFarm.
        /// </summary>
        [EventHandler(132, Routing = EventRouting.Best)]
        IMAResult GetThinwireInformation(bool isFarm, out bool inherit, out bool discard, out bool alternate, out bool legacy, out bool notify, out bool resolution, out uint limit);

        [EventHandler(134, Routing = EventRouting.Best)]
        IMAResult SetThinwireInformation(bool isFarm, bool inherit, bool discard, bool alternate, bool legacy, bool notify, bool resolution, uint limit);

        [EventHandler(232, Routing = EventRouting.Best)]
        IMAResult GetIcaKeepAliveInfo(string server, out bool inherit, out bool enabled, out uint limit);

        [EventHandler(234, Routing = EventRouting.Best)]
        IMAResult SetIcaKeepAliveInfo(string server, bool inherit, bool enabled, uint limit);

        /// <summary>
        /// The setter moves inherit to the last position, after hostName and port. Positional
        /// callers must not copy the getter's order.
        /// </summary>
        [EventHandler(514, Routing = EventRouting.Best)]
        IMAResult GetLSSettings(bool isFarm, bool readFromLhc, out bool inherit, out string hostName, out uint port);

        [EventHandler(516, Routing = EventRouting.Best)]
        IMAResult SetLSSettings(bool isFarm, string hostName, uint port, bool inherit);

        [EventHandler(226, Routing = EventRouting.Best)]
        IMAResult GetFtaEnabled(bool isFarm, out bool inherit, out bool enabled);

        [EventHandler(224, Routing = EventRouting.Best)]
        IMAResult SetFtaEnabled(bool isFarm, bool inherit, bool enabled);

        /// <summary>
        /// The getter returns separate server and farm enabled flags, but the setter takes a single
        /// enabled flag.
        /// </summary>
        [EventHandler(194, Routing = EventRouting.Best)]
        IMAResult GetConnectToConsoleSetting(string server, out bool inherit, out bool serverEnabled, out bool farmEnabled);

        [EventHandler(195, Routing = EventRouting.Best)]
        IMAResult SetConnectToConsoleSetting(string server, bool inherit, bool enabled);

        [EventHandler(158, Routing = EventRouting.Best)]
        IMAResult GetSnmpInformation(bool isFarm, out bool inherit, out bool enabled, out int limit, out uint traps);

        [EventHandler(156, Routing = EventRouting.Best)]
        IMAResult SetSnmpInformation(bool isFarm, bool inherit, bool enabled, int limit, uint traps);

        [EventHandler(240, Routing = EventRouting.Best)]
        IMAResult GetSpeedBrowseInfo(string server, out bool inherit, out bool enabled, out bool compress, out byte level, out bool smart, out bool flash);

        [EventHandler(242, Routing = EventRouting.Best)]
        IMAResult SetSpeedBrowseInfo(string server, bool inherit, bool enabled, bool compress, byte level, bool smart, bool flash);

        /// <summary>
        /// Here enabled is a byte, not a bool as in SetSpeedBrowseInfo, so it can hold more than
        /// two values.
        /// </summary>
        [EventHandler(548, Routing = EventRouting.Best)]
        IMAResult GetSpeedFlashInfo(string server, out bool inherit, out byte enabled, out byte quality, out bool flash);

        [EventHandler(550, Routing = EventRouting.Best)]
        IMAResult SetSpeedFlashInfo(string server, bool inherit, byte enabled, byte quality, bool flash);

        /// <summary>
        /// The Rave and Rade period calls take no scope argument and no readFromLhc flag.
        /// </summary>
        [EventHandler(521, Routing = EventRouting.Best)]
        IMAResult GetRaveFarmInfo(out bool enabled, out bool defaultBuff, out uint buffSize);

        [EventHandler(522, Routing = EventRouting.Best)]
        IMAResult SetRaveFarmInfo(bool enabled, bool defaultBuff, uint buffSize);

        [EventHandler(647, Routing = EventRouting.Best)]
        IMAResult GetRadeOfflineLicensePeriod(out uint period);

        [EventHandler(648, Routing = EventRouting.Best)]
        IMAResult SetRadeOfflineLicensePeriod(uint period);

        [EventHandler(557, Routing = EventRouting.Best)]
        IMAResult AddVipRange(ImaVipRangeAdd vip, out ulong uid);

        [EventHandler(558, Routing = EventRouting.Best)]
        IMAResult RemoveVipRange(ulong uid);

        /// <summary>
        /// This enabled flag is handled apart from the byte level set through SetCpuMgmtFarmLevel.
        /// </summary>
        [EventHandler(586, Routing = EventRouting.Best)]
        IMAResult GetCpuMgmtFarmInfo(bool readFromLhc, out bool enabled);
        
        [EventHandler(587, Routing = EventRouting.Best)]
        IMAResult SetCpuMgmtFarmInfo(bool enabled);

        [EventHandler(76, Routing = EventRouting.ByHostIdParam)]
        IMAResult AdminToolGetSessionProperty(HostId hostId, uint sessionId, string userName, string clientName, out AdminToolSessionProperty session);

        /// <summary>
        /// The process calls below are all host-routed. EnumerateProcess returns uint ids of the
        /// same type GetProcessInformation2 accepts as procIds.
        /// </summary>
        [EventHandler(142, Routing = EventRouting.ByHostIdParam)]
        IMAResult AdminToolGetMinProcessInfo(HostId hostId, out ImaProcessMinimum[] procs);

        [EventHandler(688, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetProcessInformation2(HostId hostId, uint sessionId, IList<uint> procIds, out ImaProcessList procs);

        /// <summary>
        /// processId comes before sessionId here, while GetProcessInformation2 puts sessionId
        /// before its process id list.
        /// </summary>
        [EventHandler(690, Routing = EventRouting.ByHostIdParam)]
        IMAResult KillProcess2(HostId hostId, uint processId, uint sessionId);

        [EventHandler(44, Routing = EventRouting.ByHostIdParam)]
        IMAResult EnumerateProcess(HostId hostId, bool all, uint sessionId, out uint[] processIds);

        /// <summary>
        /// The getter returns no password, but the setter takes one as an IList of bytes along with
        /// the flag and user name.
        /// </summary>
        [EventHandler(584, Routing = EventRouting.Best)]
        IMAResult GetMemoryOptUserContext(bool readFromLhc, out bool useLocalSystem, out string userName);

        [EventHandler(585, Routing = EventRouting.Best)]
        IMAResult SetMemoryOptUserContext(bool useLocalSystem, string userName, IList<byte> pwd);

        /// <summary>
        /// This is routed by host and returns the savings as a string.
        /// </summary>
        [EventHandler(605, Routing = EventRouting.ByHostIdParam)]
        IMAResult MemoryOptSaving(HostId hostId, out string savings);

        [EventHandler(561, Routing = EventRouting.Best)]
        IMAResult GetVLoopbackServersInFarm(out IList<ulong> uids);

        [EventHandler(562, Routing = EventRouting.Best)]
        IMAResult SetVLoopbackServersInFarm(IList<ulong> uids);

        /// <summary>
        /// Each Smc call takes a request object. The two getters return a matching response type,
        /// and the bandwidth setter returns only the status.
        /// </summary>
        [EventHandler(533, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetSmcSessionCounters(HostId hostId, SmcSessionCountersRequest req, out SmcSessionCountersResponse smc);

        [EventHandler(536, Routing = EventRouting.ByHostIdParam)]
        IMAResult SetSmcBandwidthLimits(HostId hostId, SmcSessionBandwidthRequest req);

        [EventHandler(512, Routing = EventRouting.ByHostIdParam)]
        IMAResult GetSmcServerCounters(HostId hostId, SmcServerCountersRequest req, out SmcServerCountersResponse smc);
    }
    
    #endregion
}

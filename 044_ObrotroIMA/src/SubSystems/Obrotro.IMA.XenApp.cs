/*
 * Declares three interfaces, each marked with a subsystem number, whose methods each carry a
 * handler number and a routing value through EventHandlerAttribute; there are no bodies or shared
 * state here, only call contracts. Every method returns an IMAResult status and hands data back
 * only through out parameters. Routing 2 and 3 appear only on methods whose first parameter is a
 * single HostId, routing 1 only on IMFSrv methods that take no host at all, and 0 on everything
 * else, including every method of IPrinter and IRadeApp. Handler numbers repeat between interfaces
 * but never within one.
 */
namespace Obrotro.IMA.SubSystems 
{
	/// <summary>
	/// Subsystem 8. No handler number repeats inside this interface, but several reappear in
	/// IPrinter on unrelated signatures: 777 is BatchSessionsOperation here and GetPrinterInfo
	/// there, and 640, 781, 580, 562 and 564 collide the same way, so a handler number cannot be
	/// matched to a method without also knowing the subsystem.
	/// </summary>
	[Obrotro.IMA.SubSystemInterfaceAttribute((Obrotro.IMA.SubSystemId)8)]
	public interface IMFSrv 
	{
		/// <summary>
		/// Handler 244 pairs by name with SetPNEnumMode (246); both carry one byte, but only the
		/// getter takes the usePS flag, so the setter has no way to choose between sources.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)244, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetPNEnumMode(bool usePS, out byte enumMode);
		[Obrotro.IMA.EventHandlerAttribute((ushort)246, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetPNEnumMode(byte enumMode);
		/// <summary>
		/// Handlers 12 and 14 convert in opposite directions between a name string and a ulong uid,
		/// the same integer type the server uid lists in this interface use.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)12, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetUidByName(System.String name, out ulong uid);
		[Obrotro.IMA.EventHandlerAttribute((ushort)14, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetNameByUid(ulong serverUid, out System.String serverName);
		/// <summary>
		/// Farm-wide forms: 622 and 624 take a list of server uids and use routing 0, while the
		/// per-host forms 621 and 623 further down take one HostId and use routing 3; the WS and
		/// WSClient variants differ only in the element type of the returned list.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)622, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServersInFarmSessionsWSInfo(System.Collections.Generic.IList<ulong> serverUids, out System.Collections.Generic.IList<Obrotro.IMA.WinstationInfo> sessions);
		[Obrotro.IMA.EventHandlerAttribute((ushort)624, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServersInFarmSessionsWSClientInfo(System.Collections.Generic.IList<ulong> serverUids, out System.Collections.Generic.IList<Obrotro.IMA.WinstationClientInfo> sessions);
		/// <summary>
		/// Routing 2 with a HostId; the later EnumerateAllSessionsInfo4 (591) returns ImaSession3
		/// elements and uses routing 3, so switching between the two changes both the result type
		/// and the routing.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)214, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult EnumerateAllSessionsInfo3(Obrotro.IMA.HostId hostId, out Obrotro.IMA.ImaSession2[] sessions);
		/// <summary>
		/// The byte infoType travels next to the session id; the values it accepts are not defined
		/// anywhere in this interface.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)36, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult GetSessionInformation(Obrotro.IMA.HostId hostId, uint sessionId, byte infoType, out Obrotro.IMA.ImaSessionInformation session);
		/// <summary>
		/// Per-host counterpart of 622, returning the same WinstationInfo element type for one host
		/// instead of a uid list.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)621, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult GetServerSessionsWSInfo(Obrotro.IMA.HostId hostId, out System.Collections.Generic.IList<Obrotro.IMA.WinstationInfo> sessions);
		/// <summary>
		/// Even when getOneSession is true the result type is still a list, so callers always
		/// handle a collection; sessionId sits before the flag in the argument order.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)623, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult GetServerSessionsWSClientInfo(Obrotro.IMA.HostId hostId, uint sessionId, bool getOneSession, out System.Collections.Generic.IList<Obrotro.IMA.WinstationClientInfo> sessions);
		/// <summary>
		/// The sessions to act on arrive as a single string rather than a typed list, and outcomes
		/// come back twice: as the IMAResult and as a list of uint codes, which are separate values
		/// and are both available to the caller.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)777, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult BatchSessionsOperation(uint operation, System.String xmlSessions, System.String title, System.String message, uint style, uint timeout, out System.Collections.Generic.IList<uint> results);
		/// <summary>
		/// Takes the same four inputs, in the same order, as AdminToolGetSessionProperty (76); only
		/// the result type differs.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)97, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult AdminToolGetSessionStatus(Obrotro.IMA.HostId hostId, uint sessionId, System.String userName, System.String clientName, out Obrotro.IMA.ImaSessionStatus session);
		/// <summary>
		/// The password is a raw byte array here, as in the IPrinter credential methods, whereas
		/// SetMemoryOptUserContext takes it as an IList of bytes.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)50, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult ConnectSession(Obrotro.IMA.HostId hostId, uint targetSessionId, uint sourceSessionId, System.String userName, System.String clientName, byte[] pwd, bool wait);
		/// <summary>
		/// Single farm total with no inputs; GetSessionCountForServersInFarm (620) is the
		/// per-server form that takes a uid list and returns a list of counts.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)619, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetFarmSessionCount(out uint count);
		[Obrotro.IMA.EventHandlerAttribute((ushort)620, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetSessionCountForServersInFarm(System.Collections.Generic.IList<ulong> serverUids, out System.Collections.Generic.IList<uint> count);
		[Obrotro.IMA.EventHandlerAttribute((ushort)591, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult EnumerateAllSessionsInfo4(Obrotro.IMA.HostId hostId, out Obrotro.IMA.ImaSession3[] sessions);
		/// <summary>
		/// Server data comes in three result shapes: CpsServerData (626 by uid, 627 by name),
		/// CpsServerDataExt (629 by uid, 630 by name) and CpsServerData2 (782 by uid, 783 by name,
		/// 781 by HostId list); each input is a list and each result an array.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)626, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerDataByUid(System.Collections.Generic.IList<ulong> serverUids, out Obrotro.IMA.CpsServerData[] servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)627, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerDataByName(System.Collections.Generic.IList<string> serverNames, out Obrotro.IMA.CpsServerData[] servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)629, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerDataByUidExt(System.Collections.Generic.IList<ulong> serverUids, out Obrotro.IMA.CpsServerDataExt[] servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)630, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerDataByNameExt(System.Collections.Generic.IList<string> serverNames, out Obrotro.IMA.CpsServerDataExt[] servers);
		/// <summary>
		/// Unlike the getters above, which return typed arrays, the setter takes all servers as one
		/// string, so its layout is fixed by the handler rather than by this signature.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)632, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetServerData(System.String servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)547, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult QueryServerProductLevel2(System.Collections.Generic.IList<ulong> serverUids, out Obrotro.IMA.MFProductLevelInfo2[] prodInfo);
		/// <summary>
		/// Targets one server by uid with routing 0; QueryEnableLogOnLocal (210) reads the flag
		/// with routing 1 and no target at all.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)28, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnableLogOn(ulong uid, bool enable);
		/// <summary>
		/// Takes a list of HostIds yet uses routing 0: only methods with a single HostId as first
		/// parameter get routing 2 or 3.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)781, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerData2(System.Collections.Generic.IList<Obrotro.IMA.HostId> serverHostIds, out Obrotro.IMA.CpsServerData2[] servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)782, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerDataByUid2(System.Collections.Generic.IList<ulong> serverUids, out Obrotro.IMA.CpsServerData2[] servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)783, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerDataByName2(System.Collections.Generic.IList<string> serverNames, out Obrotro.IMA.CpsServerData2[] servers);
		/// <summary>
		/// Handler numbers do not follow a fixed get-then-set order: here the getter is 597 and its
		/// setter 596, the reverse of pairs such as 576 and 577.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)597, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetWebAccessSettings(bool readFromLhc, out bool requireTicket, out bool requireMalibu);
		[Obrotro.IMA.EventHandlerAttribute((ushort)596, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetWebAccessSettings(bool requireTicket, bool requireMalibu);
		/// <summary>
		/// The limit is a signed int, unlike the uint limits used by the auto-reconnect and
		/// keep-alive methods; the three outputs match the setter's three inputs in the same order.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)178, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetMaxUserSessionLimit(bool readFromLhc, out int userSessionLimit, out bool loggingEnabled, out bool adminCheck);
		[Obrotro.IMA.EventHandlerAttribute((ushort)180, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetMaxUserSessionLimit(int userSessionLimit, bool loggingEnabled, bool adminCheck);
		/// <summary>
		/// Farm getters in this block take readFromLhc to choose where the value is read from; no
		/// setter in the interface takes that flag.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)576, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetFarmMemoryOptSetting(bool readFromLhc, out bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)577, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetFarmMemoryOptSetting(bool enabled);
		/// <summary>
		/// Files travel as a plain string array both ways, so the setter replaces the list as a
		/// whole rather than adding or removing single entries.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)580, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetMemoryOptExclusionList(bool readFromLhc, out string[] files);
		[Obrotro.IMA.EventHandlerAttribute((ushort)581, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetMemoryOptExclusionList(string[] files);
		/// <summary>
		/// The four byte outputs line up with SetMemoryOptSchedule's four inputs in the same order;
		/// no ranges are enforced by these types beyond a byte's 0 to 255.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)582, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetMemoryOptSchedule(bool readFromLhc, out byte startHour, out byte startMinute, out byte taskType, out byte taskData);
		[Obrotro.IMA.EventHandlerAttribute((ushort)583, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetMemoryOptSchedule(byte startHour, byte startMinute, byte taskType, byte taskData);
		/// <summary>
		/// A byte level kept apart from the bool read by GetCpuMgmtFarmInfo (586); the two are
		/// separate settings with separate handler pairs.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)787, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetCpuMgmtFarmLevel(bool readFromLhc, out byte level);
		[Obrotro.IMA.EventHandlerAttribute((ushort)788, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetCpuMgmtFarmLevel(byte level);
		/// <summary>
		/// Getters suffixed 2 have numbers far from their setters: 769 pairs with 174, 770 with 612
		/// and 771 with 539, so a setter cannot be found by looking for a neighbouring number.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)769, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetDnsAddressResolutionMode2(bool readFromLhc, out bool mode);
		[Obrotro.IMA.EventHandlerAttribute((ushort)174, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetDnsAddressResolutionMode(bool mode);
		/// <summary>
		/// Uses readFromPS rather than the readFromLhc flag of its neighbours, and its setter 204
		/// sits below the getter 206.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)206, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetPreferredNdsTree(bool readFromPS, out System.String tree);
		[Obrotro.IMA.EventHandlerAttribute((ushort)204, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetPreferredNdsTree(System.String tree);
		[Obrotro.IMA.EventHandlerAttribute((ushort)770, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetShadowPolicyMergeSetting2(bool readFromLhc, out bool mode);
		[Obrotro.IMA.EventHandlerAttribute((ushort)612, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetShadowPolicyMergeSetting(bool mode);
		/// <summary>
		/// The port is a ushort, so any value passed is bounded to 0 through 65535 by the type
		/// itself; outputs and setter inputs share the order enabled, port, timeout.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)771, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetCgpConfig2(bool readFromLhc, out bool enabled, out ushort port, out uint timeout);
		[Obrotro.IMA.EventHandlerAttribute((ushort)539, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetCgpConfig(bool enabled, ushort port, uint timeout);
		/// <summary>
		/// Getters 640 and 641 pair with setters 637 and 638, three apart in each case.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)640, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetLogRadeAppEvents(bool readFromLhc, out bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)637, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetLogRadeAppEvents(bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)641, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetTrustRadeClient(bool readFromLhc, out bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)638, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetTrustRadeClient(bool enabled);
		/// <summary>
		/// The ranges come back here but only logging has a direct setter (560); ranges change one
		/// at a time through AddVipRange (557), which returns a uid, and RemoveVipRange (558),
		/// which takes that uid.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)556, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetVipSettingsInFarm(out Obrotro.IMA.ImaVipRange[] ranges, out bool logging);
		[Obrotro.IMA.EventHandlerAttribute((ushort)560, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetVipLoggingInFarm(bool logging);
		/// <summary>
		/// Two parallel string arrays go out and come back in the same order, vipProcs first and
		/// lbkProcs second; both are swapped as whole arrays.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)563, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetVipProcessesInFarm(out System.String[] vipProcs, out System.String[] lbkProcs);
		[Obrotro.IMA.EventHandlerAttribute((ushort)564, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetVipProcessesInFarm(System.String[] vipProcs, System.String[] lbkProcs);
		/// <summary>
		/// Per-server settings such as auto-reconnect, ICA keep-alive, connect-to-console,
		/// SpeedBrowse and SpeedFlash take a server name and return an inherit flag; setters write
		/// inherit back with the values.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)167, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetAutoReconnectInfo(System.String server, out bool inherit, out bool enabled, out bool logging, out uint limit);
		[Obrotro.IMA.EventHandlerAttribute((ushort)169, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetAutoReconnectInfo(System.String server, bool inherit, bool enabled, bool logging, uint limit);
		/// <summary>
		/// Scoped by an isFarm bool instead of a server name, as are the LS, FTA and SNMP methods;
		/// the seven outputs and the setter's seven inputs after isFarm share one order.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)132, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetThinwireInformation(bool isFarm, out bool inherit, out bool discard, out bool alternate, out bool legacy, out bool notify, out bool resolution, out uint limit);
		[Obrotro.IMA.EventHandlerAttribute((ushort)134, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetThinwireInformation(bool isFarm, bool inherit, bool discard, bool alternate, bool legacy, bool notify, bool resolution, uint limit);
		[Obrotro.IMA.EventHandlerAttribute((ushort)232, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetIcaKeepAliveInfo(System.String server, out bool inherit, out bool enabled, out uint limit);
		[Obrotro.IMA.EventHandlerAttribute((ushort)234, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetIcaKeepAliveInfo(System.String server, bool inherit, bool enabled, uint limit);
		/// <summary>
		/// Argument order differs between the pair: the getter yields inherit, hostName, port,
		/// while SetLSSettings takes hostName, port, inherit, so code copying values across must
		/// reorder them.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)514, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetLSSettings(bool isFarm, bool readFromLhc, out bool inherit, out System.String hostName, out uint port);
		[Obrotro.IMA.EventHandlerAttribute((ushort)516, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetLSSettings(bool isFarm, System.String hostName, uint port, bool inherit);
		[Obrotro.IMA.EventHandlerAttribute((ushort)226, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetFtaEnabled(bool isFarm, out bool inherit, out bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)224, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetFtaEnabled(bool isFarm, bool inherit, bool enabled);
		/// <summary>
		/// The getter reports server and farm values separately, but SetConnectToConsoleSetting
		/// takes only one enabled flag plus inherit.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)194, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetConnectToConsoleSetting(System.String server, out bool inherit, out bool serverEnabled, out bool farmEnabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)195, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetConnectToConsoleSetting(System.String server, bool inherit, bool enabled);
		/// <summary>
		/// The limit is a signed int and traps a uint; the setter keeps the same order after
		/// isFarm.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)158, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetSnmpInformation(bool isFarm, out bool inherit, out bool enabled, out int limit, out uint traps);
		[Obrotro.IMA.EventHandlerAttribute((ushort)156, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetSnmpInformation(bool isFarm, bool inherit, bool enabled, int limit, uint traps);
		/// <summary>
		/// In the SpeedBrowse pair enabled is a bool and level a byte, whereas the SpeedFlash pair
		/// (548, 550) carries enabled as a byte, so the two cannot share a flag variable.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)240, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetSpeedBrowseInfo(System.String server, out bool inherit, out bool enabled, out bool compress, out byte level, out bool smart, out bool flash);
		[Obrotro.IMA.EventHandlerAttribute((ushort)242, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetSpeedBrowseInfo(System.String server, bool inherit, bool enabled, bool compress, byte level, bool smart, bool flash);
		[Obrotro.IMA.EventHandlerAttribute((ushort)548, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetSpeedFlashInfo(System.String server, out bool inherit, out byte enabled, out byte quality, out bool flash);
		[Obrotro.IMA.EventHandlerAttribute((ushort)550, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetSpeedFlashInfo(System.String server, bool inherit, byte enabled, byte quality, bool flash);
		/// <summary>
		/// Farm-wide only, with no server argument, inherit flag or readFromLhc choice.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)521, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetRaveFarmInfo(out bool enabled, out bool defaultBuff, out uint buffSize);
		[Obrotro.IMA.EventHandlerAttribute((ushort)522, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetRaveFarmInfo(bool enabled, bool defaultBuff, uint buffSize);
		/// <summary>
		/// The period is a bare uint; its unit is not stated by these signatures.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)647, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetRadeOfflineLicensePeriod(out uint period);
		[Obrotro.IMA.EventHandlerAttribute((ushort)648, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetRadeOfflineLicensePeriod(uint period);
		/// <summary>
		/// The uid returned here is the key RemoveVipRange needs; ImaVipRangeAdd is the input type,
		/// while GetVipSettingsInFarm reports ranges as ImaVipRange.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)557, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult AddVipRange(Obrotro.IMA.ImaVipRangeAdd vip, out ulong uid);
		[Obrotro.IMA.EventHandlerAttribute((ushort)558, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult RemoveVipRange(ulong uid);
		[Obrotro.IMA.EventHandlerAttribute((ushort)586, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetCpuMgmtFarmInfo(bool readFromLhc, out bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)587, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetCpuMgmtFarmInfo(bool enabled);
		/// <summary>
		/// Routing 2 method sharing its inputs with AdminToolGetSessionStatus (97).
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)76, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult AdminToolGetSessionProperty(Obrotro.IMA.HostId hostId, uint sessionId, System.String userName, System.String clientName, out Obrotro.IMA.AdminToolSessionProperty session);
		/// <summary>
		/// Process methods all take a HostId and use routing 2; EnumerateProcess (44) yields uint
		/// ids that GetProcessInformation2 accepts as its procIds list.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)142, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult AdminToolGetMinProcessInfo(Obrotro.IMA.HostId hostId, out Obrotro.IMA.ImaProcessMinimum[] procs);
		[Obrotro.IMA.EventHandlerAttribute((ushort)688, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult GetProcessInformation2(Obrotro.IMA.HostId hostId, uint sessionId, System.Collections.Generic.IList<uint> procIds, out Obrotro.IMA.ImaProcessList procs);
		/// <summary>
		/// processId comes before sessionId here, the reverse of GetProcessInformation2 and
		/// EnumerateProcess; both are uint, so swapped arguments still compile.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)690, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult KillProcess2(Obrotro.IMA.HostId hostId, uint processId, uint sessionId);
		[Obrotro.IMA.EventHandlerAttribute((ushort)44, Routing = (Obrotro.IMA.EventRouting)2)]
		Obrotro.IMA.IMAResult EnumerateProcess(Obrotro.IMA.HostId hostId, bool all, uint sessionId, out uint[] processIds);
		/// <summary>
		/// The getter returns the account choice and user name but no password; only
		/// SetMemoryOptUserContext carries pwd, as an IList of bytes.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)584, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetMemoryOptUserContext(bool readFromLhc, out bool useLocalSystem, out System.String userName);
		[Obrotro.IMA.EventHandlerAttribute((ushort)585, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetMemoryOptUserContext(bool useLocalSystem, System.String userName, System.Collections.Generic.IList<byte> pwd);
		/// <summary>
		/// Returns the savings as a string rather than a number, routed by host with value 3.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)605, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult MemoryOptSaving(Obrotro.IMA.HostId hostId, out System.String savings);
		/// <summary>
		/// The same list of ulong uids goes out and comes back in, so the setter replaces the whole
		/// set.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)561, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetVLoopbackServersInFarm(out System.Collections.Generic.IList<ulong> uids);
		[Obrotro.IMA.EventHandlerAttribute((ushort)562, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetVLoopbackServersInFarm(System.Collections.Generic.IList<ulong> uids);
		/// <summary>
		/// SMC calls wrap their inputs and outputs in request and response objects and all use
		/// routing 3 with a HostId.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)533, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult GetSmcSessionCounters(Obrotro.IMA.HostId hostId, Obrotro.IMA.SmcSessionCountersRequest req, out Obrotro.IMA.SmcSessionCountersResponse smc);
		[Obrotro.IMA.EventHandlerAttribute((ushort)536, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult SetSmcBandwidthLimits(Obrotro.IMA.HostId hostId, Obrotro.IMA.SmcSessionBandwidthRequest req);
		[Obrotro.IMA.EventHandlerAttribute((ushort)512, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult GetSmcServerCounters(Obrotro.IMA.HostId hostId, Obrotro.IMA.SmcServerCountersRequest req, out Obrotro.IMA.SmcServerCountersResponse smc);
		/// <summary>
		/// Reads a server by uid with routing 0 rather than by HostId; the byte subset narrows what
		/// is read, with values not defined here.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)571, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetServerPropertyOffline4(ulong serverUid, byte subset, out Obrotro.IMA.ImaServerProperty4 server);
		/// <summary>
		/// Routing 1 methods take no host or server argument, each acting on the local server.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)210, Routing = (Obrotro.IMA.EventRouting)1)]
		Obrotro.IMA.IMAResult QueryEnableLogOnLocal(out bool enabled);
		[Obrotro.IMA.EventHandlerAttribute((ushort)543, Routing = (Obrotro.IMA.EventRouting)1)]
		Obrotro.IMA.IMAResult QueryLocalServerProductFeature(out System.String edition);
		[Obrotro.IMA.EventHandlerAttribute((ushort)617, Routing = (Obrotro.IMA.EventRouting)1)]
		Obrotro.IMA.IMAResult QueryLocalServerProductVersion(out System.String version);
		/// <summary>
		/// Applies one logonMode to every host in hostList and returns a status list next to the
		/// overall IMAResult; localHostOnly is a separate flag from the list.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)816, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetLogonControlMode(System.Collections.Generic.IList<Obrotro.IMA.HostId> hostList, byte logonMode, bool localHostOnly, out System.Collections.Generic.IList<uint> resultStatusList);
		/// <summary>
		/// Returns two lists, modes and statuses, for the given hosts, matching the status list
		/// shape of SetLogonControlMode.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)817, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetLogonControlMode(System.Collections.Generic.IList<Obrotro.IMA.HostId> hostList, out System.Collections.Generic.IList<byte> logonModeList, out System.Collections.Generic.IList<uint> resultStatusList);
		/// <summary>
		/// Routing 1 like the local queries above, so no host can be named.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)818, Routing = (Obrotro.IMA.EventRouting)1)]
		Obrotro.IMA.IMAResult SetPcmMode(byte nPcmMode);
		[Obrotro.IMA.EventHandlerAttribute((ushort)819, Routing = (Obrotro.IMA.EventRouting)1)]
		Obrotro.IMA.IMAResult GetPcmMode(out byte pcmMode);
		/// <summary>
		/// Routing 3 with a HostId, unlike the routing 1 local methods just above it.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)825, Routing = (Obrotro.IMA.EventRouting)3)]
		Obrotro.IMA.IMAResult CheckSpoolerHealth(Obrotro.IMA.HostId remoteHostID, out bool isHealthy);
	}
	/// <summary>
	/// Subsystem 38. Every method uses routing 0, and uid collections are plain ulong arrays rather
	/// than the IList used across IMFSrv.
	/// </summary>
	[Obrotro.IMA.SubSystemInterfaceAttribute((Obrotro.IMA.SubSystemId)38)]
	public interface IPrinter 
	{
		[Obrotro.IMA.EventHandlerAttribute((ushort)39, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetPrinterServerData(ulong[] serverUids, out Obrotro.IMA.ImaNetworkDcpsPrint[] settings);
		[Obrotro.IMA.EventHandlerAttribute((ushort)640, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetPrintingBandwidth(Obrotro.IMA.PrinterBandwidth[] printers);
		/// <summary>
		/// Connections are read in bulk filtered by uids and a driver filter flag, written one at a
		/// time with SetPrinterConnection, created in bulk with per-item results, deleted by uid
		/// array, and cleaned up with no arguments.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)773, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetPrinterConnections(bool readFromLhc, bool filterDisallowedDrivers, ulong[] uids, out Obrotro.IMA.ImaPrinterConnection[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)774, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetPrinterConnection(Obrotro.IMA.ImaPrinterConnection printer);
		[Obrotro.IMA.EventHandlerAttribute((ushort)779, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult CreatePrinterConnections(Obrotro.IMA.ImaPrinterConnectionCreate[] printers, out Obrotro.IMA.ImaPrinterConnectionResult[] results);
		[Obrotro.IMA.EventHandlerAttribute((ushort)781, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DeletePrinterConnections(ulong[] uids);
		[Obrotro.IMA.EventHandlerAttribute((ushort)776, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult CleanupPrinterConnections();
		/// <summary>
		/// Resolves a printer name on a server to both a printer uid and a driver uid; the driver
		/// uid is the type GetDriverInfo2 and ReplicateDrivers take.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)29, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetPrinterUids(System.String printer, System.String server, out ulong printerUid, out ulong driverUid);
		[Obrotro.IMA.EventHandlerAttribute((ushort)37, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumFarmPrinters2(out Obrotro.IMA.ImaFarmPrinter[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)23, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetDriverNameForPrinter(ulong printerUid, out System.String driverName);
		[Obrotro.IMA.EventHandlerAttribute((ushort)21, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult UpdatePrintersForServer(ulong serverUid);
		/// <summary>
		/// Credentials go in as user, byte-array password and domain; RefreshNetworkServer takes
		/// the same three after a uid, while DisconnectNetworkServerByName needs only the name.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)1, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ConnectNetworkServer(System.String server, System.String user, byte[] pwd, System.String domain);
		[Obrotro.IMA.EventHandlerAttribute((ushort)27, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DisconnectNetworkServerByName(System.String server);
		[Obrotro.IMA.EventHandlerAttribute((ushort)5, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumFarmDrivers(out Obrotro.IMA.ImaDriverInfo[] drivers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)9, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumDrivers(ulong serverUid, out Obrotro.IMA.ImaDriverInfo[] drivers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)265, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult QueryAutoReplicateDriversObjects(out Obrotro.IMA.AutoReplicatedDriver[] drivers);
		/// <summary>
		/// The os value is a byte here and in the security methods but a uint in
		/// GetDriverUidByName, so it must be widened when passed back.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)33, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetDriverInfo2(ulong driverUid, out System.String name, out byte os);
		[Obrotro.IMA.EventHandlerAttribute((ushort)580, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumDosAndWinCEClientPrinters(out Obrotro.IMA.ClientPrinterInfo[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)422, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult QueryDriverSecurityObjects(out Obrotro.IMA.ImaDriverSecurityInfo[] drivers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)390, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult QueryPrinterMapping(out Obrotro.IMA.PrinterMappingInfo[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)19, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumNetworkServers(out Obrotro.IMA.NetworkPrintServer[] servers);
		/// <summary>
		/// Takes user and password but no domain, unlike ConnectNetworkServer; GetPrinterInfo below
		/// follows the same credential shape.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)778, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumNetworkPrinters(System.String user, byte[] pwd, System.String path, byte printerType, out Obrotro.IMA.NetworkPrinterEnumInfo[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)777, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetPrinterInfo(System.String user, byte[] pwd, System.String serverName, System.String printerName, out System.String name, out System.String driver, out System.String location);
		[Obrotro.IMA.EventHandlerAttribute((ushort)15, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult RefreshNetworkServer(ulong uid, System.String user, byte[] pwd, System.String domain);
		/// <summary>
		/// Client auto-created printers share ClientPrinterInfo with EnumDosAndWinCEClientPrinters;
		/// Add and Edit take arrays of it, Delete takes uids and ResetClientAutoCreatedPrinterByUid
		/// a single uid.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)564, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DeleteClientAutoCreatedPrinters(ulong[] printerUids);
		[Obrotro.IMA.EventHandlerAttribute((ushort)562, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult AddClientAutoCreatedPrinters(Obrotro.IMA.ClientPrinterInfo[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)566, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EditClientAutoCreatedPrinters(Obrotro.IMA.ClientPrinterInfo[] printers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)263, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult RemoveAutoReplicateDriversObject(ulong[] uids);
		/// <summary>
		/// Copies one driver from a source server to a destination uid array, with a ushort options
		/// value whose bits are not defined here.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)256, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ReplicateDrivers(ushort options, ulong driverUid, ulong serverUid, ulong[] destUids);
		[Obrotro.IMA.EventHandlerAttribute((ushort)35, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetDriverUidByName(System.String driverName, uint os, out ulong driverUid);
		/// <summary>
		/// Add applies one allowed flag and one os to every name in the array, while
		/// UpdateDriverSecurityObject edits one entry in the order uid, allowed, driverName, os.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)416, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult AddDriverSecurityObject(bool allowed, byte os, Obrotro.IMA.ImaDriverName[] driverNames);
		[Obrotro.IMA.EventHandlerAttribute((ushort)418, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult UpdateDriverSecurityObject(ulong uid, bool allowed, System.String driverName, byte os);
		[Obrotro.IMA.EventHandlerAttribute((ushort)420, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DeleteDriverSecurityObject(ulong[] uids);
		[Obrotro.IMA.EventHandlerAttribute((ushort)388, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DeletePrinterMapping(ulong[] uids);
		/// <summary>
		/// Mappings are added as a PrinterMappingCreate array, updated one PrinterMappingInfo at a
		/// time, and deleted by uid array.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)384, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult AddPrinterMapping(Obrotro.IMA.PrinterMappingCreate[] drivers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)386, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult UpdatePrinterMapping(Obrotro.IMA.PrinterMappingInfo driver);
		/// <summary>
		/// Looks drivers up by name alone, with no os argument, returning servers as ImaNode
		/// elements.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)17, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumServersForDriverForAllPlatforms(System.String driverName, out Obrotro.IMA.ImaNode[] servers);
		[Obrotro.IMA.EventHandlerAttribute((ushort)572, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ResetClientAutoCreatedPrinterByUid(ulong uid);
	}
	/// <summary>
	/// Subsystem 73, all routing 0; reads come in uid and browser name forms, and each write
	/// returns both the new uid and browser name so later reads can use either.
	/// </summary>
	[Obrotro.IMA.SubSystemInterfaceAttribute((Obrotro.IMA.SubSystemId)73)]
	public interface IRadeApp 
	{
		/// <summary>
		/// Two delete forms keyed by the same ulong uid, matching the full and Rade-only write and
		/// read variants.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)7, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DeleteApplication(ulong appUid);
		[Obrotro.IMA.EventHandlerAttribute((ushort)8, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult DeleteRadeOnlyApplication(ulong appUid);
		/// <summary>
		/// The same string array shape goes out and comes back, so SetOfflineUsers replaces the
		/// whole list.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)19, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult EnumerateOfflineUsers(out System.String[] dns);
		[Obrotro.IMA.EventHandlerAttribute((ushort)21, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult SetOfflineUsers(System.String[] dns);
		/// <summary>
		/// Returns a uid and browserName, the keys that ReadApplication and
		/// ReadApplicationByBrowserName or GetUidByBrowserName take.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)5, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult WriteApplication(ulong appUid, bool notify, Obrotro.IMA.RadeApplication radeApp, Obrotro.IMA.ImaCommonAppDetails comApp, out ulong uid, out System.String browserName);
		/// <summary>
		/// Rade-only write carries an extra appProtocol string and no common details object.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)6, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult WriteRadeOnlyApplicationDetails(ulong appUid, System.String appProtocol, bool notify, Obrotro.IMA.RadeApplication radeApp, out ulong uid, out System.String browserName);
		[Obrotro.IMA.EventHandlerAttribute((ushort)3, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ReadRadeOnlyApplicationByBrowserName(System.String browserName, bool readFromLhc, out Obrotro.IMA.RadeApplication radeApp);
		/// <summary>
		/// Browser name and uid reads both take readFromLhc; the full forms return common details
		/// alongside the Rade data.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)4, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ReadApplicationByBrowserName(System.String browserName, bool readFromLhc, out Obrotro.IMA.RadeApplication radeApp, out Obrotro.IMA.ImaCommonAppDetails comApp);
		[Obrotro.IMA.EventHandlerAttribute((ushort)2, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ReadRadeOnlyApplication(ulong uid, bool readFromLhc, out Obrotro.IMA.RadeApplication radeApp);
		[Obrotro.IMA.EventHandlerAttribute((ushort)1, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ReadApplication(ulong uid, bool readFromLhc, out Obrotro.IMA.RadeApplication radeApp, out Obrotro.IMA.ImaCommonAppDetails comApp);
		/// <summary>
		/// Same role as WriteApplication but with a different argument order: comApp, radeApp,
		/// appUid, notify, rather than appUid, notify, radeApp, comApp.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)28, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult WriteApplicationV1(Obrotro.IMA.ImaCommonAppDetailsV1 comApp, Obrotro.IMA.RadeApplication radeApp, ulong appUid, bool notify, out ulong uid, out System.String browserName);
		/// <summary>
		/// Like ReadApplication (1) but returns the V1 common details type, so its result cannot be
		/// passed to WriteApplication without conversion.
		/// </summary>
		[Obrotro.IMA.EventHandlerAttribute((ushort)26, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult ReadApplicationV1(ulong uid, bool readFromLhc, out Obrotro.IMA.RadeApplication radeApp, out Obrotro.IMA.ImaCommonAppDetailsV1 comApp);
		[Obrotro.IMA.EventHandlerAttribute((ushort)14, Routing = (Obrotro.IMA.EventRouting)0)]
		Obrotro.IMA.IMAResult GetUidByBrowserName(System.String browserName, out ulong uid);
	}
}

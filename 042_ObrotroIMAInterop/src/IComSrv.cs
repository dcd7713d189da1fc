// A COMPLETE listing of all IMAV1 COMSRV methods exposed.  This is optionally
// and generally not visible to the user unless the administrator has chosen
// to enable the ability to connect to FMA members of older versions to support
// a mixed earlier version farm.

using System;
using Obrotro.IMA;
using System.Collections.Generic;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// COMSRV IMA1.0 interface
    /// </summary>
    [SubSystemInterface(SubSystemId.COMSrv)]
    public interface IComSrv
    {
        #region Events

        /// <summary>
        /// Returns the farm type only through the out Int32, and the IMAResult carries the call's
        /// own status.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_GET_FARM_SERVER_TYPE)]
        IMAResult GetFarmType(out Int32 farmType);
        
        /// <summary>
        /// hostRankings is marked NoArraySize, so no length of its own is marshalled with it, and
        /// this method names ImaCustomMarshaller as its marshaller; host names and rankings travel
        /// as two separate arrays.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_CHANGE_ZONE_FOR_HOSTS, Routing=EventRouting.Best)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        IMAResult ChangeZoneForHosts(string zoneName, string[] hostNames, [NoArraySize]byte[] hostRankings);

        /// <summary>
        /// Each array comes with its own Int32 count, and nothing in the signature ties a count to
        /// the length of its array, so each pair must be kept consistent, e.g. renamedCount 2 with
        /// a two-entry zonesRenamed.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_UPDATE_ZONES_IN_FARM, Routing=EventRouting.Best)]
        IMAResult UpdateZonesInFarm(Int32 renamedCount, string[] zonesRenamed, Int32 createdCount,
                string[] zonesCreated, Int32 deletedCount, string[] zonesDeleted);

        /// <summary>
        /// Two forms of session enumeration: the whole farm, or only the hosts listed in hostIds,
        /// which yields ImaServerSession entries instead of ImaSession.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_ENUM_FARM_SESSIONS_WITH_DETAILS, Routing=EventRouting.Best)]
        IMAResult EnumFarmSessions(out ImaSession[] sessions);

        [EventHandler(ImaEvents.IMA_EVENT_ENUM_SERVER_SESSIONS_WITH_DETAILS, Routing=EventRouting.Best)]
        IMAResult EnumServersSessionInfo(UInt32[] hostIds, out ImaServerSession[] sessions);

        /// <summary>
        /// Lookups between the server identifiers used here: a 32-bit host id, a 64-bit server id
        /// or uid, and a server name; GetServerUid and GetServerIdByHostId also take a UInt16 type
        /// argument.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_GET_HID_BY_SN)]
        IMAResult GetHostIdByServerName(string serverName, out UInt32 hostId);

        [EventHandler(ImaEvents.IMA_EVENT_GET_HID_BY_SID)]
        IMAResult GetHostIdByServerId(UInt64 serverId, out UInt32 hostId);

        [EventHandler(ImaEvents.IMA_EVENT_GET_SERVER_UID)]
        IMAResult GetServerUid(string serverName, UInt16 type, out UInt64 serverUid);

        [EventHandler(ImaEvents.IMA_EVENT_ENUM_APP_SESSIONS, Routing = EventRouting.Best)]
        IMAResult EnumAppSessionInfo2(UInt64 appUid, out ImaSession[] sessions);

        /// <summary>
        /// Folder calls address folders by UInt64 uid; GetFolderId turns a name into a uid,
        /// GetFolderDN a uid into a DN string, and GetRootFolderId gives the uid to start walking
        /// the tree with EnumerateFolder.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_ENUM_FOLDER)]
        IMAResult EnumerateFolder(UInt64 folderUid, bool subfoldersOnly, out ImaNode[] nodes);

        [EventHandler(ImaEvents.IMA_EVENT_GET_FOLDER_UID, Routing = EventRouting.Best)]
        IMAResult GetFolderId(string name, out UInt64 folderUid);

        [EventHandler(ImaEvents.IMA_EVENT_DELETE_FOLDER)]
        IMAResult DeleteFolder(UInt64 folderUid);

        /// <summary>
        /// A move takes a parentUid and a targetUid besides the moved item's own uid; MoveServer
        /// uses the same three-uid shape for a server.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_MOVE_FOLDER)]
        IMAResult MoveFolder(UInt64 folderUid, UInt64 parentUid, UInt64 targetUid);

        /// <summary>
        /// Batch form of MoveFolder: all listed folders share one parent and target, and results
        /// comes back as an Int32 array beside the overall IMAResult.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_MOVE_FOLDER_MEMBERS, Routing = EventRouting.Best)]
        IMAResult MoveFolderMembers(UInt64[] folderUids, UInt64 parentUid, UInt64 targetUid, out Int32[] results);


        [EventHandler(ImaEvents.IMA_EVENT_CREATE_FOLDER)]
        IMAResult CreateFolder(UInt64 parentUid, string newFolderName, out UInt64 folderUid);

        [EventHandler(ImaEvents.IMA_EVENT_RENAME_FOLDER)]
        IMAResult RenameFolder(UInt64 folderUid, string newFolderName);

        [EventHandler(ImaEvents.IMA_EVENT_GET_FOLDER_DN, Routing = EventRouting.Best)]
        IMAResult GetFolderDN(UInt64 folderUid, out string folderDN);

        [EventHandler(ImaEvents.IMA_EVENT_GET_FOLDER_PARENT, Routing = EventRouting.Best)]
        IMAResult GetFolderParent(UInt64 folderUid, out UInt64 parentUid);

        [EventHandler(ImaEvents.IMA_EVENT_MOVE_SERVER, Routing = EventRouting.Best)]
        IMAResult MoveServer(UInt64 serverUid, UInt64 parentUid, UInt64 targetUid);

        [EventHandler(ImaEvents.IMA_EVENT_GET_ROOT_FOLDER_UID, Routing = EventRouting.Best)]
        IMAResult GetRootFolderId(out UInt64 rootFolderUid);

        /// <summary>
        /// Takes a 32-bit host id, unlike MoveServer, which takes a 64-bit server uid.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_UNINSTALL_SERVER, Routing = EventRouting.Best)]
        IMAResult UninstallServer(UInt32 hostId);

        /// <summary>
        /// Filters by a UInt16 product type and returns ImaNode entries, the same node type
        /// EnumerateFolder returns.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_ENUM_SERVERS, Routing = EventRouting.Best)]
        IMAResult EnumServers(UInt16 prodType, out ImaNode[] nodes);

        /// <summary>
        /// SizeIs(0) points both arrays at parameter 0, count, the same way SizeIs(5) in IFile
        /// points at the sizes parameter, so count governs both arrays; a count of 3 pairs with
        /// three common uids.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_BATCH_UIDMAP_COMMON_TO_PRODUCT)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        IMAResult BatchCommonIdToProductId(UInt32 count, UInt16 productType,
                [SizeIs(0)]UInt64[] commonUids, [SizeIs(0)]out UInt64[] productIds);

        /// <summary>
        /// Server-level health check calls take a list of host ids and return a separate
        /// IList&lt;int&gt; of results beside the IMAResult; the getters also take readLhc, which
        /// the setters and deletes do not.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_GET_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult GetHcaTests(IList<uint> hostIds, bool readLhc, out HcaTestConfig[] tests, out IList<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_GET_SERVER_HEALTH_CHECK_SETTINGS, Routing = EventRouting.Best)]
        IMAResult GetServerHcaSettings(IList<uint> hostIds, bool readLhc, out IList<bool> inheritFarm,
            out IList<bool> enableHca, out IList<int> results);

        /// <summary>
        /// hostIds, inheritFarm and enableHca are three separate lists, the same shape
        /// GetServerHcaSettings returns, so each host's values sit at the same position in every
        /// list.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_SET_SERVER_HEALTH_CHECK_SETTINGS, Routing = EventRouting.Best)]
        IMAResult SetServerHcaSettings(IList<uint> hostIds, IList<bool> inheritFarm, IList<bool> enableHca,
            out IList<int> results);

        /// <summary>
        /// Tests are deleted by UInt64 uid together with host ids; the farm-level delete takes only
        /// the uids.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_DELETE_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult DeleteHcaTests(IList<ulong> uids, IList<uint> hostIds, out IList<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_SAVE_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult SaveHcaTests(HcaTestConfig[] tests, out IList<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_CREATE_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult CreateHcaTests(HcaTestConfig[] tests, out IList<int> results);


        /// <summary>
        /// Checks a host name and port pair and reports only through the returned IMAResult, with
        /// no out values.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_VerifySmaLSSettings,
                      Routing = EventRouting.Best)]
        IMAResult ValidateLSSettings(string lsHostName, uint lsPortNumber);

        /// <summary>
        /// Farm-level counterparts of the server health check calls: no host ids, and the settings
        /// carry a maxPercentServers value and a list of supported action codes.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_GET_FARM_HEALTH_CHECK_SETTINGS, Routing = EventRouting.Best)]
        IMAResult GetFarmHcaSettings(bool readLhc, out bool enableHca,
            out UInt32 maxPercentServers, out IList<uint> supportedActions);

        [EventHandler(ImaEvents.IMA_EVENT_SET_FARM_HEALTH_CHECK_SETTINGS, Routing = EventRouting.Best)]
        IMAResult SetFarmHcaSettings(bool enableHca, UInt32 maxPercentServers);

        [EventHandler(ImaEvents.IMA_EVENT_GET_FARM_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult GetFarmHcaTests(bool readLhc, out HcaTestConfig[] tests);

        [EventHandler(ImaEvents.IMA_EVENT_DELETE_FARM_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult DeleteFarmHcaTests(IList<ulong> uids, out IList<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_SAVE_FARM_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult SaveFarmHcaTests(HcaTestConfig[] tests, out IList<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_CREATE_FARM_HEALTH_CHECK_TESTS, Routing = EventRouting.Best)]
        IMAResult CreateFarmHcaTests(HcaTestConfig[] tests, out IList<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_GET_SID_BY_HID, Routing = EventRouting.Best)]
        IMAResult GetServerIdByHostId(UInt32 hostId, UInt16 prodType, out UInt64 serverId);

        /// <summary>
        /// Get and Set take the same six values in the same order, times in minutes, so values read
        /// here can be written back unchanged through SetGlobalRebootScheduleDetail.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_EVENT_GET_GLOBAL_REBOOT_SCHEDULE_DETAIL, Routing = EventRouting.Best)]
        IMAResult GetGlobalRebootScheduleDetail(out bool warningMessageActive, out UInt32 waitTimeMinutes,
            out UInt32 warnIntervalMinutes, out bool customMessageActive, out string customMessageText,
            out UInt32 disableLogOnsTimeMinutes);

        [EventHandler(ImaEvents.IMA_EVENT_EVENT_SET_GLOBAL_REBOOT_SCHEDULE_DETAIL, Routing = EventRouting.Best)]
        IMAResult SetGlobalRebootScheduleDetail(bool warningMessageActive, UInt32 waitTimeMinutes,
            UInt32 warnIntervalMinutes, bool customMessageActive, string customMessageText,
            UInt32 disableLogOnsTimeMinutes);

        /// <summary>
        /// Per-server reboot settings are keyed by UInt64 uids rather than host ids, and results
        /// here is a concrete List&lt;int&gt;, unlike the IList&lt;int&gt; of the health check
        /// calls.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_EVENT_GET_SERVER_REBOOT_SETTINGS, Routing = EventRouting.Best)]
        IMAResult GetServerRebootSettings(IList<ulong> uids, out RebootSettings[] rebootSettings, out List<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_EVENT_SET_SERVER_REBOOT_SETTINGS, Routing = EventRouting.Best)]
        IMAResult SetServerRebootSettings(IList<ulong> uids, RebootSettings[] rebootSettings,
            out List<int> results);

        [EventHandler(ImaEvents.IMA_EVENT_GET_EXTENDED_ICON_SUPPORT, Routing = EventRouting.Best)]
        IMAResult GetExtendedIconSupport(bool readLhc, out bool enableIconSupport);

        [EventHandler(ImaEvents.IMA_EVENT_SET_EXTENDED_ICON_SUPPORT, Routing = EventRouting.Best)]
        IMAResult SetExtendedIconSupport(bool enableIconSupport);

        /// <summary>
        /// Takes a server name and a session id rather than any uid, and returns the matches as
        /// ImaSession entries.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_ENUM_APP_INSTANCES_FOR_SESSION, Routing = EventRouting.Best)]
        IMAResult EnumSessionApps(string serverName, UInt32 sessionId, out ImaSession[] sessions);

        [EventHandler(ImaEvents.IMA_EVENT_GET_SN_BY_HID, Routing = EventRouting.Best)]
        IMAResult GetServerNameByHostId(UInt32 hostId, out string serverName);

        [EventHandler(ImaEvents.IMA_EVENT_LOGGING_CONFIG_RETRIEVE_V1)]
        IMAResult QueryLoggingConfiguration(out LoggingConfiguration config);

        /// <summary>
        /// Besides its return value, this call hands back a second IMAResult in ir plus a message
        /// string, so a caller has two statuses to check.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_LOGGING_CONFIG_STORE_V1)]
        IMAResult StoreLoggingConfiguration(LoggingConfiguration config,
                                                           out IMAResult ir, out string message);

        /// <summary>
        /// TestConnection and ClearLog take the same five connection arguments, dbType, authMode,
        /// user, pwd and conn, and report through the same ir and message pair as
        /// StoreLoggingConfiguration.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_LOGGING_TEST_CONNECTION_V1)]
        IMAResult TestConnection(uint dbType, uint authMode, string user, string pwd, string conn,
                                                out IMAResult ir, out string message);

        [EventHandler(ImaEvents.IMA_EVENT_LOGGING_CLEAR_LOG_V1)]
        IMAResult ClearLog(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message);

        /// <summary>
        /// Takes 64-bit common uids, the same kind BatchCommonIdToProductId converts, and returns
        /// ImaServerDetails records.
        /// </summary>
        [EventHandler(ImaEvents.IMA_EVENT_GET_SERVER_DETAILS)]
        IMAResult GetServerDetails(UInt64[] commonUids, out ImaServerDetails[] servers);

        /// <summary>
        /// From 041's IComSrv, the call this copy lacked (ZoneModel checks a zone move with it); the
        /// subfoldersOnly argument of EnumerateFolder comes from there too.
        /// </summary>
        [EventHandler(0x0109, Routing = EventRouting.Best)]
        IMAResult CalculateChangeZoneWarnings(string zoneName, string[] hostNames, out string[] emptyZones, out string[] noControllerZones);
        #endregion
    }
}

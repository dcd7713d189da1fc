/*
 * Declares the COMSrv subsystem's farm-level calls for zones, sessions, servers, the server folder
 * tree, reboot schedules, icon support, logging configuration and server details. Every method
 * carries an event code with Best routing and returns an IMAResult, with data in out parameters.
 * Host IDs (uint) and server UIDs (ulong) are separate kinds of identifier. GetHostIdByServerName,
 * GetHostIdByServerId, GetServerIdByHostId, GetServerNameByHostId and GetServerUid convert between
 * them and server names. The folder calls repeat the shape of those in IComApp under different
 * codes, returning ImaNode entries where the application side returns bare UIDs.
 */
namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.COMSrv)]
    public interface IComSrv
    {
        [EventHandler(0x008a, Routing = EventRouting.Best)]
        IMAResult GetFarmType(out int farmType);
        /// <summary>
        /// ImaCustomMarshaller handles this call; hostRankings is marked NoArraySize and has no
        /// count argument of its own. CalculateChangeZoneWarnings takes the same zone name and host
        /// names, without rankings, and returns emptyZones and noControllerZones.
        /// </summary>
        [EventHandler(0x0076, Routing = EventRouting.Best)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        IMAResult ChangeZoneForHosts(string zoneName, 
                 string[] hostNames, [NoArraySize] byte[] hostRankings);
        /// <summary>
        /// Each int precedes its array, in the order renamed, created, deleted.
        /// </summary>
        [EventHandler(0x0070, Routing = EventRouting.Best)]
        IMAResult UpdateZonesInFarm(int renamedCount, string[] zonesRenamed, 
                 int createdCount, string[] zonesCreated, 
                 int deletedCount, string[] zonesDeleted);
        [EventHandler(0x0066, Routing = EventRouting.Best)]
        IMAResult EnumFarmSessions(out ImaSession[] sessions);
        [EventHandler(0x0052, Routing = EventRouting.Best)]
        IMAResult EnumServersSessionInfo(uint[] hostIds, out ImaServerSession[] sessions);
        [EventHandler(0x0037, Routing = EventRouting.Best)]
        IMAResult GetHostIdByServerName(string serverName, out uint hostId);
        [EventHandler(0x002f, Routing = EventRouting.Best)] 
        IMAResult GetHostIdByServerId(ulong serverId, out uint hostId);
        [EventHandler(0x001f, Routing = EventRouting.Best)]
        IMAResult GetServerUid(string serverName, ushort type, out ulong serverUid);
        [EventHandler(0x0062, Routing = EventRouting.Best)]
        IMAResult EnumAppSessionInfo2(ulong appUid, out ImaSession[] sessions);
        /// <summary>
        /// The code is written as a sum and equals 0x000D.
        /// </summary>
        [EventHandler(0x0008 + 0x0005, Routing = EventRouting.Best)]
        IMAResult EnumerateFolder(ulong folderUid, bool subfoldersOnly, out ImaNode[] nodes);

        [EventHandler(0x005a, Routing = EventRouting.Best)]
        IMAResult GetFolderId(string name, out ulong folderUid);
        [EventHandler(0x000b, Routing = EventRouting.Best)]
        IMAResult DeleteFolder(ulong folderUid);
        [EventHandler(0x004a, Routing = EventRouting.Best)]
        IMAResult MoveFolder(ulong folderUid, ulong parentUid, ulong targetUid);

        /// <summary>
        /// Moves several UIDs under one parentUid and targetUid; results is an int array separate
        /// from the returned IMAResult.
        /// </summary>
        [EventHandler(0x100A, Routing = EventRouting.Best)]
        IMAResult MoveFolderMembers(ulong[] folderUids, ulong parentUid, ulong targetUid, out int[] results);
        [EventHandler(0x0005, Routing = EventRouting.Best)]
        IMAResult CreateFolder(ulong parentUid, string newFolderName, out ulong folderUid);
        [EventHandler(0x0007, Routing = EventRouting.Best)]
        IMAResult RenameFolder(
            ulong folderUid,
            string newFolderName
        );
        [EventHandler(0x0058, Routing = EventRouting.Best)]
        IMAResult GetFolderDN(
            ulong folderUid,
            out string folderDN
        );
        [EventHandler(0x0011, Routing = EventRouting.Best)]
        IMAResult GetFolderParent(
            ulong folderUid,
            out ulong parentUid
        );
        [EventHandler(0x0009, Routing = EventRouting.Best)]
        IMAResult MoveServer(ulong serverUid, ulong parentUid, ulong targetUid);
        [EventHandler(0x0023, Routing = EventRouting.Best)]
        IMAResult GetRootFolderId(out ulong rootFolderUid);
        [EventHandler(0x004c, Routing = EventRouting.Best)]
        IMAResult UninstallServer(uint hostId);
        [EventHandler(0x003b, Routing = EventRouting.Best)]
        IMAResult EnumServers(ushort prodType, out ImaNode[] nodes);
        /// <summary>
        /// The code 0x75 equals 0x0075. Both arrays are marked SizeIs(0), which matches the
        /// position of count, the first parameter. IFile.FileGetIcon3 uses the same index form with
        /// SizeIs(5) for its sizes argument. With count 4, four common UIDs go in and four product
        /// IDs come back.
        /// </summary>
        [EventHandler(0x75, Routing = EventRouting.Best)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        IMAResult BatchCommonIdToProductId(uint count, ushort productType,
            [SizeIs(0)]ulong[] commonUids, [SizeIs(0)] out ulong[] productIds);
        [EventHandler(0x008e, Routing = EventRouting.Best)]
        IMAResult ValidateLSSettings(string lsHostName, uint lsPortNumber);

        /// <summary>
        /// prodType is a ushort, like EnumServers' prodType and GetServerUid's type.
        /// </summary>
        [EventHandler(0x0035, Routing = EventRouting.Best)]
        IMAResult GetServerIdByHostId(uint hostId, ushort prodType, out ulong serverId);

        // Reboot Schedules
        // Global reboot warning settings
        [EventHandler(0x0092, Routing = EventRouting.Best)]
        IMAResult GetGlobalRebootScheduleDetail(
            out bool warningMessageActive,
            out uint waitTimeMinutes,
            out uint warnIntervalMinutes,
            out bool customMessageActive,
            out string customMessageText,
            out uint disableLogOnsTimeMinutes
            );
        /// <summary>
        /// Takes the same six values in the same order as GetGlobalRebootScheduleDetail returns
        /// them, so values read there can be passed back here field for field.
        /// </summary>
        [EventHandler(0x0093, Routing = EventRouting.Best)]
        IMAResult SetGlobalRebootScheduleDetail(
            bool warningMessageActive,
            uint waitTimeMinutes,
            uint warnIntervalMinutes,
            bool customMessageActive,
            string customMessageText,
            uint disableLogOnsTimeMinutes);

        // Individual Server reboot settings

        [EventHandler(0x0097, Routing = EventRouting.Best)]
        IMAResult GetServerRebootSettings(System.Collections.Generic.IList<ulong> uids, out RebootSettings[] rebootSettings, out System.Collections.Generic.List<int> results);

        /// <summary>
        /// Mirrors GetServerRebootSettings: an IList of server UIDs with a RebootSettings array,
        /// and a List&lt;int&gt; of results apart from the returned IMAResult.
        /// </summary>
        [EventHandler(0x0098, Routing = EventRouting.Best)]
        IMAResult SetServerRebootSettings(System.Collections.Generic.IList<ulong> uids, RebootSettings[] rebootSettings, out System.Collections.Generic.List<int> results);

		/// <summary>
		/// The read takes a readLhc flag and the write does not; both codes, 0x100F and 0x100E, sit
		/// beside MoveFolderMembers' 0x100A.
		/// </summary>
		[EventHandler(0x100F, Routing = EventRouting.Best)]
		IMAResult GetExtendedIconSupport(bool readLhc, out bool enableIconSupport);

		[EventHandler(0x100E, Routing = EventRouting.Best)]
		IMAResult SetExtendedIconSupport(bool enableIconSupport);
		

        /// <summary>
        /// A session is named by server name plus session ID; the reply uses the same ImaSession
        /// record as EnumFarmSessions and EnumAppSessionInfo2.
        /// </summary>
        [EventHandler(0x0064, Routing = EventRouting.Best)]
        IMAResult EnumSessionApps(string serverName, uint sessionId,
            out ImaSession[] sessions);
        [EventHandler(0x002d, Routing = EventRouting.Best)]
        IMAResult GetServerNameByHostId(uint hostId,
            out string serverName);
        [EventHandler(0x007a, Routing = EventRouting.Best)]
        IMAResult QueryLoggingConfiguration(out LoggingConfiguration config);
        /// <summary>
        /// This call, TestConnection and ClearLog each return two results, the call's IMAResult and
        /// an out ir, plus message text; TestConnection and ClearLog take the same five database
        /// arguments.
        /// </summary>
        [EventHandler(0x007b, Routing = EventRouting.Best)]
        IMAResult StoreLoggingConfiguration(LoggingConfiguration config, out IMAResult ir, out string message);
        [EventHandler(0x007c, Routing = EventRouting.Best)]
        IMAResult TestConnection(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message);
        [EventHandler(0x007d, Routing = EventRouting.Best)]
        IMAResult ClearLog(uint dbType, uint authMode, string user, string pwd, string conn, out IMAResult ir, out string message);

        /// <summary>
        /// Takes common UIDs, the kind that BatchCommonIdToProductId converts to product IDs.
        /// </summary>
        [EventHandler(0x0056, Routing = EventRouting.Best)]
        IMAResult GetServerDetails(ulong[] commonUids, out ImaServerDetails[] servers);

        [EventHandler(0x0109, Routing = EventRouting.Best)]
        IMAResult CalculateChangeZoneWarnings(string zoneName, string[] hostNames, out string[] emptyZones, out string[] noControllerZones);
    }
}

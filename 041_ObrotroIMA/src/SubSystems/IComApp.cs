/*
 * Declares the Application subsystem's calls as methods tagged with a numeric event code. All of
 * them use Best routing except UpdateFileTypesFromRegistry. Each returns an IMAResult and passes
 * data back through out parameters. The calls cover the application folder tree, common
 * application details, file-type associations and protocol strings. UIDs link them:
 * GetRootFolderId or GetFolderId yields a folder UID for EnumerateFolder, EnumerateAppsForFolder
 * and the folder edits, and BrowserNameToApplicationIdV2 yields an application UID for the
 * file-type and protocol calls that take appUid.
 */
namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Application)]
    public interface IComApp
    {
        /// <summary>
        /// readFromLhc is a flag passed through on the read calls here; most calls that change
        /// data, such as the folder edits and SetObrotroAppProtocols, do not take it.
        /// </summary>
        [EventHandler(0x0525, Routing = EventRouting.Best)]
        IMAResult BrowserNameToApplicationIdV2(string browserName, bool readFromLhc, out ulong appUid);
        /// <summary>
        /// Returns bare UIDs, whereas the EnumerateFolder in IComSrv, under another code, returns
        /// ImaNode entries.
        /// </summary>
        [EventHandler(0x020c, Routing = EventRouting.Best)]
        IMAResult EnumerateFolder(ulong folderUid, bool subfoldersOnly, out ulong[] subfolderUids);
        [EventHandler(0x0214, Routing = EventRouting.Best)]
        IMAResult GetFolderId(string name, out ulong folderUid);
        [EventHandler(0x020a, Routing = EventRouting.Best)]
        IMAResult DeleteFolder(ulong folderUid);

		/// <summary>
		/// parentUid and targetUid both go with the moved folder's UID; MoveApplication uses the
		/// same three-UID shape for an application.
		/// </summary>
		[EventHandler(0x0206, Routing = EventRouting.Best)]
		IMAResult MoveFolder(ulong folderUid, ulong parentUid, ulong targetUid);

		[EventHandler(0x0202, Routing = EventRouting.Best)]
        IMAResult CreateFolder(ulong parentUid, string folderName, out ulong folderUid);
        [EventHandler(0x0204, Routing = EventRouting.Best)]
        IMAResult RenameFolder(
            ulong folderUid,
            string newFolderName
        );
        [EventHandler(0x0212, Routing = EventRouting.Best)]
        IMAResult GetFolderDN(
            ulong folderUid,
            out string folderDN
        );
        [EventHandler(0x0210, Routing = EventRouting.Best)]
        IMAResult GetFolderParent(
            ulong folderUid,
            out ulong parentUid
        );
        [EventHandler(0x0208, Routing = EventRouting.Best)]
        IMAResult MoveApplication(ulong appUid, ulong parentUid, ulong targetUid);

        [EventHandler(0x0200, Routing = EventRouting.Best)]
        IMAResult GetRootFolderId(out ulong rootFolderUid);

	    /// <summary>
	    /// Takes no folder argument; EnumerateAppsForFolder returns the same ImaCommonAppDetails
	    /// record restricted by a folder UID.
	    /// </summary>
	    [EventHandler(0x034E, Routing = EventRouting.Best)]
	    IMAResult EnumAppsWithDetails(bool readFromLhc, out ImaCommonAppDetails[] apps);

	    [EventHandler(0x034F, Routing = EventRouting.Best)]
	    IMAResult EnumerateAppsForFolder(ulong folderUid, bool readFromLhc, out ImaCommonAppDetails[] apps);

	    [EventHandler(0x0522, Routing = EventRouting.Best)]
	    IMAResult GetApplicationCommonDetails(ulong uid, bool readFromLhc, out ImaCommonAppDetails app);
        [EventHandler(0x0350, Routing = EventRouting.Best)]
	    IMAResult GetCommonAppUidByAppId(ulong uid, bool readFromLhc, out ulong commonUid);
        [EventHandler(0x0520, Routing = EventRouting.Best)]
	    IMAResult CommonAppUidToBrowserName(ulong uid, bool readFromLhc, out string browserName);
        /// <summary>
        /// This overload and the next share code 0x0517 and differ only by the returnAssociatedOnly
        /// flag after the out array.
        /// </summary>
        [EventHandler(0x0517, Routing = EventRouting.Best)]
	    IMAResult EnumerateAssociatedFileTypes(bool readFromLhc, out ImaFileType[] fileTypes);
        [EventHandler(0x0517, Routing = EventRouting.Best)]
	    IMAResult EnumerateAssociatedFileTypes(bool readFromLhc, out ImaFileType[] fileTypes, bool returnAssociatedOnly);
        /// <summary>
        /// ImaCustomMarshaller handles this call; fileTypeUids is marked NoArraySize, so it carries
        /// no length of its own and the separate uint size sits beside it, for example 3 with three
        /// file-type UIDs.
        /// </summary>
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        [EventHandler(0x051F, Routing = EventRouting.Best)]
	    IMAResult ResetAppFta(ulong appUid, uint size, bool readFromLhc, [NoArraySize] ulong[] fileTypeUids);
        [EventHandler(0x051C, Routing = EventRouting.Best)]
	    IMAResult GetFileTypesByBrowserName(string browserName, bool readFromLhc, out ImaFileType[] fileTypes);
        [EventHandler(0x0519, Routing = EventRouting.Best)]
	    IMAResult GetFileTypesByExecutable(string executable, bool readFromLhc, out ImaFileType[] fileTypes);
        [EventHandler(0x0518, Routing = EventRouting.Best)]
	    IMAResult GetFileTypeApplications(ulong fileTypeUid, bool readFromLhc, out FileTypeApplication[] apps);
        [EventHandler(0x051D, Routing = EventRouting.Best)]
	    IMAResult GetFileTypeUidByName(string fileTypeName, bool readFromLhc, out ulong fileTypeUid);
        /// <summary>
        /// The only call in this interface routed by its HostId argument rather than Best, and it
        /// takes no readFromLhc flag.
        /// </summary>
        [EventHandler(0x051A, Routing = EventRouting.ByHostIdParam)]
	    IMAResult UpdateFileTypesFromRegistry(HostId hostId);
        /// <summary>
        /// Takes ImaFileTypeFull records rather than the ImaFileType form that the enumeration
        /// calls return.
        /// </summary>
        [EventHandler(0x0521, Routing = EventRouting.Best)]
	    IMAResult UpdateFileTypeFromAsc(ImaFileTypeFull[] fileTypes);
        [EventHandler(0x051B, Routing = EventRouting.Best)]
	    IMAResult GetAssociatedFileTypesByAppUid(ulong appUid, bool readFromLhc, out ulong[] fileTypeUids);
        /// <summary>
        /// This and RemoveAppUidToFileType take identical arguments, the app UID and a file-type
        /// UID array, the same array form GetAssociatedFileTypesByAppUid returns.
        /// </summary>
        [EventHandler(0x0515, Routing = EventRouting.Best)]
        IMAResult AddAppUidToFileType(ulong appUid, ulong[] fileTypeUids);
        [EventHandler(0x0516, Routing = EventRouting.Best)]
        IMAResult RemoveAppUidToFileType(ulong appUid, ulong[] fileTypeUids);
        /// <summary>
        /// The V1 calls return ImaCommonAppDetailsV1, a different record from the
        /// ImaCommonAppDetails of GetApplicationCommonDetails, so the two are not interchangeable.
        /// </summary>
        [EventHandler(0x035A, Routing = EventRouting.Best)]
	    IMAResult GetApplicationCommonDetailsByBrowserNameV1(string browserName, bool readFromLhc, out ImaCommonAppDetailsV1 app);

        [EventHandler(0x0357, Routing = EventRouting.Best)]
	    IMAResult GetApplicationCommonDetailsV1(ulong uid,bool readFromLhc, out ImaCommonAppDetailsV1 app);
        [EventHandler(0x0600, Routing = EventRouting.Best)]
        IMAResult SearchForAppsByUser(string userDN, string[] groupDns, out ApplicationSearchHit[] apps);
        /// <summary>
        /// Protocols travel as one string; it is set by app UID here or by browser name, and read
        /// back by app UID with GetObrotroAppProtocols.
        /// </summary>
        [EventHandler(0x0346, Routing = EventRouting.Best)]
	    IMAResult SetObrotroAppProtocols(ulong appUid, string obrotroAppProtocols);
        [EventHandler(0x0348, Routing = EventRouting.Best)]
	    IMAResult GetObrotroAppProtocols(ulong appUid, bool readFromLhc, out string obrotroAppProtocols);
        [EventHandler(0x034A, Routing = EventRouting.Best)]
	    IMAResult SetObrotroAppProtocolsByBrowserName(string browserName, string obrotroAppProtocols);

		/// <summary>
		/// Here and in IsPrelaunchedApp the IMAResult is the call status and the out bool is the
		/// answer for the content path.
		/// </summary>
		[EventHandler(0x035B, Routing = EventRouting.Best)]
		IMAResult IsPublishedContent(string ContentPath, out bool result);
        
		[EventHandler(0x035C, Routing = EventRouting.Best)]
		IMAResult IsPrelaunchedApp(string ContentPath, out bool IsPrelaunch);

    }
}

namespace Obrotro.XenApp.Service
{
    using Obrotro.IMA;
    using Obrotro.IMA.Interop;
    using Obrotro.IMA.SubSystems;
    using Obrotro.XenApp.Commands;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Handle modeling folder operations.
    /// </summary>
    internal class FolderModel : TraceModel<XAFolder>
    {
        /// <summary>
        /// Cache of all of the folders in the farm.
        /// </summary>
        private IEnumerable<XAFolder> allFoldersCache;

        /// <summary>
        /// Initializes a new instance of the FolderModel class.
        /// </summary>
        /// <param name="msg">Message to append to trace and error messages.</param>
        public FolderModel(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FolderModel class.
        /// </summary>
        /// <param name="msg">Message to append to trace and error messages.</param>
        /// <param name="recurse">Indicates whether to recurse subfolders.</param>
        public FolderModel(string msg, bool recurse)
            : base(msg)
        {
            this.Recurse = recurse;
        }

        /// <summary>
        /// Gets a value indicating whether to recurse subfolders.
        /// </summary>
        public bool Recurse { get; private set; }

        /// <summary>
        /// Get the result of the folder operation.
        /// </summary>
        public GetFolderResults GetFolderResults
        {
            get
            {
                // The folders read and the per-item errors are returned together, so a partial
                // success can carry both.
                return new GetFolderResults() { Folders = this.Items, ErrorItems = this.Handler.Errors };
            }
        }

        /// <summary>
        /// Remove Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="folders">The folder paths to remove.</param>
        internal void RemoveFolders(string[] folders)
        {
            if (folders == null)
            {
                throw new ArgumentNullException("folders");
            }

            foreach (string folder in folders)
            {
                this.RemoveFolder(folder);
            }
        }

        /// <summary>
        /// Move Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="folders">The folder paths to move.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If tue, create the target folder if it doesn't exist.</param>
        internal void MoveFolders(string[] folders, string toFolderPath, bool force)
        {
            if (folders == null)
            {
                throw new ArgumentNullException("folders");
            }

            if (toFolderPath == null)
            {
                throw new ArgumentNullException("toFolderPath");
            }

            foreach (string folder in folders)
            {
                this.MoveFolder(folder, toFolderPath, force);
            }
        }

        /// <summary>
        /// Copy Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="folders">The folder paths to copy.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        internal void CopyFolders(string[] folders, string toFolderPath, bool force)
        {
            if (folders == null)
            {
                throw new ArgumentNullException("folders");
            }

            if (toFolderPath == null)
            {
                throw new ArgumentNullException("toFolderPath");
            }

            foreach (string folder in folders)
            {
                this.CopyFolder(folder, toFolderPath, force);
            }
        }

        /// <summary>
        /// Create Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="folders">The folder paths to create.</param>
        /// <param name="copyPerms">If true, copy administrator permissions from the parent folder.</param>
        /// <param name="force">If true, create the target folders if they don't exist.</param>
        internal void NewFolders(string[] folders, bool copyPerms, bool force)
        {
            if (folders == null)
            {
                throw new ArgumentNullException("folders");
            }

            foreach (string folder in folders)
            {
                this.NewFolder(folder, copyPerms, force);
            }
        }

        /// <summary>
        /// Move Application to a new folder.
        /// </summary>
        /// <param name="apps">Applications to move.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        internal void MoveApps(string[] apps, string toFolderPath, bool force)
        {
            if (apps == null)
            {
                throw new ArgumentNullException("apps");
            }

            if (toFolderPath == null)
            {
                throw new ArgumentNullException("toFolderPath");
            }

            foreach (string app in apps)
            {
                this.MoveApp(app, toFolderPath, force);
            }
        }

        /// <summary>
        /// Move Servers to a new folder.
        /// </summary>
        /// <param name="servers">Servers to move.</param>
        /// <param name="fromFolderPath">The source folder path.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        internal void MoveServers(string[] servers, string fromFolderPath, string toFolderPath, bool force)
        {
            if (servers == null)
            {
                throw new ArgumentNullException("servers");
            }

            if (toFolderPath == null)
            {
                throw new ArgumentNullException("toFolderPath");
            }

            // Server folder Uids
            UInt64 toFolderUid = FolderConverter.GetServerFolderUid(toFolderPath, force, this.Handler);
            // A uid of 0 is the not-found value. Nothing is moved for any server in the request.
            if (toFolderUid == 0)
            {
                return;
            }

            // fromFolderPath is not null-checked here; its lookup also gets force, so a missing
            // source folder may be created rather than rejected.
            UInt64 fromFolderUid = FolderConverter.GetServerFolderUid(fromFolderPath, force, this.Handler);
            if (fromFolderUid == 0)
            {
                return;
            }

            // Source and target are the same folder, so nothing is moved. Every requested name is
            // echoed back as given, including names that would not resolve.
            if (toFolderUid == fromFolderUid)
            {
                // requesting move to same folder, so return all requested servers
                this.Handler.AddPassThruItems(servers);
                return;
            }

            // HostIds of servers to move
            List<UInt64> hostIds = new List<UInt64>();
            Dictionary<UInt64, string> nameByHostId = new Dictionary<ulong, string>();
            foreach (string server in servers)
            {
                UInt64 serverUid = ServerConverter.GetServerUid(server, this.Handler);
                if (serverUid == 0)
                {
                    continue;
                }

                UInt64 hostId;
                // Only servers whose uid and host id both resolve are sent to MoveFolderMembers.
                // Skipped servers are never reported as moved.
                if (!this.Handler.CheckImaError(
                        ImaInterop.ComSrv.GetServerIdByHostId(ImaUtil.GetHostIdFromUid(serverUid), ImaUtil.ImaObjectCommonServer, out hostId),
                        LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(serverUid)),
                        "GetHostIdFromUid",
                        server))
                {
                    continue;
                }

                hostIds.Add(hostId);
                // Dictionary.Add throws on a repeated key, so two names that resolve to the same
                // host id end the whole call with an exception rather than a per-item error.
                nameByHostId.Add(hostId, server);
            }            

            int[] imaErrors;
            // A failure of the batch call as a whole ends the request with no per-server output,
            // even for servers whose lookups succeeded.
            if (!this.Handler.CheckImaError(
                ImaInterop.ComSrv.MoveFolderMembers(hostIds.ToArray(), fromFolderUid, toFolderUid, out imaErrors),
                LocalizedStrings.ErrorMovingServers,
                "MoveFolderMembers"))
            {
                return;
            }

            // Each server is reported as moved only if its own result code passes; the others get
            // an individual error naming that server.
            for (int i = 0; i < imaErrors.Length; i++)
            {
                int imaError = imaErrors[i];
                // imaErrors is read in step with hostIds: entry i is taken as the result for
                // hostIds[i], so the call must return one result per host id, in the order sent.
                string server = nameByHostId[hostIds[i]];
                if (this.Handler.CheckImaError(new IMAResult(imaError), LocalizedStrings.ErrorMovingServer(server), "MoveFolderMembers", server))
                {
                    this.Handler.AddPassThruItem(server);
                }
            }
        }

        /// <summary>
        /// Move WorkerGroup to a new folder.
        /// </summary>
        /// <param name="workerGroups">WorkerGroups to move.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        internal void MoveWorkerGroups(string[] workerGroups, string toFolderPath, bool force)
        {
            if (workerGroups == null)
            {
                throw new ArgumentNullException("workerGroups");
            }

            if (toFolderPath == null)
            {
                throw new ArgumentNullException("toFolderPath");
            }

            UInt64 workerGroupFolderUid = FolderConverter.GetWorkerGroupFolderUid(toFolderPath, force, this.Handler);
            if (workerGroupFolderUid == 0)
            {
                return;
            }

            foreach (string workerGroup in workerGroups)
            {
                WorkerGroup existingWorkerGroup = WorkerGroupConverter.ResolveWorkerGroup(workerGroup, this.Handler);
                // A worker group that does not resolve is skipped silently here, with no output
                // entry.
                if (existingWorkerGroup != null)
                {
                    // A worker group already in the target folder is not updated but is still
                    // reported as moved. FolderID is changed on the in-memory object before the
                    // update, so the object stays changed even if the update fails.
                    if (existingWorkerGroup.Data.FolderID != workerGroupFolderUid)
                    {
                        existingWorkerGroup.Data.FolderID = workerGroupFolderUid;
                        if (!this.Handler.CheckImaError(
                                ImaInterop.WorkerGroup.UpdateWorkerGroup(existingWorkerGroup),
                                LocalizedStrings.ErrorMovingWorkerGroup(workerGroup),
                                "UpdateWorkerGroup",
                                workerGroup))
                        {
                            continue;
                        }
                    }

                    this.Handler.AddPassThruItem(workerGroup);
                }
            }
        }

        /// <summary>
        /// Rename a farm folder.
        /// </summary>
        /// <param name="path">The folder path or id.</param>
        /// <param name="newName">The new folder name.</param>
        internal void RenameFolder(string path, string newName)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (newName == null)
            {
                throw new ArgumentNullException("newName");
            }

            // An id is turned into its friendly path first, because the type dispatch below works
            // on path prefixes. A failed lookup gives null and ends the rename.
            if (CommandsService.IsId(path))
            {
                path = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(path), this.Handler);
            }

            if (path == null)
            {
                return;
            }

            // The folder type comes from the path's root. A path under no known root records one
            // BadFolderType error.
            if (FolderConverter.IsApplicationFolder(path))
            {
                this.RenameAppFolder(path, newName);
            }
            else if (FolderConverter.IsServerFolder(path))
            {
                this.RenameServerFolder(path, newName);
            }
            else if (FolderConverter.IsWorkerGroupFolder(path))
            {
                this.RenameWorkerGroupFolder(path, newName);
            }
            else
            {
                WriteInvalidFolderError(path, this.Handler);
            }
        }

        /// <summary>
        /// Reads the folders into the model using a folder path list as input.
        /// </summary>
        /// <param name="path">List of folders to show.</param>
        public void EnumFoldersByName(string[] path)
        {
            this.AddRange(this.EnumFolders(path));
        }

        /// <summary>
        /// Reads the folder data with folder objects as input.
        /// </summary>
        public void EnumFoldersByObject(XAFolder[] folders)
        {
            // The folders' ids are passed as paths. GetFoldersByName and the Is*Folder checks
            // accept ids as well as paths. A null array throws from the LINQ query.
            TraverseFolders((from f in folders
                             select f.FolderId).ToArray<string>());
        }

        /// <summary>
        /// Traverse the folders depending on the parameters set.
        /// </summary>
        /// <param name="path">Path of the folders to expand.</param>
        public void TraverseFolders(string[] path)
        {
            // Builds the folder cache up front, so all the branches below share one read of the
            // farm.
            this.GetAllFolders();

            // A "*" entry anywhere in the list, or no path with Recurse set, returns every folder
            // visible to the caller and ignores the other entries.
            if ( (path != null &&
                    (Array.FindIndex(path, (f) => string.Equals(f, "*", StringComparison.OrdinalIgnoreCase)) != -1)) ||
                 (path == null && this.Recurse))
            {
                this.AddRange(this.GetAllFolders());
            }
            else if (path != null && CommandsService.IsWildcard(path))
            {
                // Wildcard behavior equivalent to old BAT behavior - propagate OU behavior to folders
                //   -path:'*name*' will match any folders with the pattern anywhere in the path;
                //   -path:'*name' will match any folders ending in 'name'
                this.AddRange(this.GetAllFolders(path));
            }
            else
            {
                // Using defaults if path is null, since the actual folders will need to be expanded
                string[] folderList = (path == null) ? new string[] { "Applications", "Servers", "WorkerGroups" } : path;
                foreach (XAFolder folder in this.GetFoldersByName(folderList))
                {
                    // Folders must exist to write data (PublishedApp is assuming this)
                    LocalTrace.TraceInformation(LocalizedStrings.ProcessingFolderPath(folder.FolderPath));
                    // Path null and Recurse false gives the roots only. Any other case expands
                    // each folder through GetSubFolders, which returns direct children or the full
                    // tree depending on Recurse.
                    if (path == null && !this.Recurse)
                    {
                        this.Add(folder);
                    }
                    else
                    {
                        foreach (XAFolder subFolder in this.GetSubFolders(folder.FolderPath))
                        {
                            this.Add(subFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the folders to be updated.
        /// </summary>
        /// <param name="path">Path of the folders to expand.</param>
        protected IEnumerable<XAFolder> EnumFolders(string[] path)
        {
            // Any wildcard in the list sends every entry through pattern matching. Otherwise each
            // entry is looked up by exact name or id.
            if (CommandsService.IsWildcard(path))
            {
                return this.GetAllFolders(path);
            }

            return this.GetFoldersByName(path);
        }

        /// <summary>
        /// Get all of the folders matching the specified wildcard strings.
        /// </summary>
        /// <param name="wildcards">Wildcard strings to match folder paths.</param>
        /// <returns>Folders matching the wildcard.</returns>
        private IEnumerable<XAFolder> GetAllFolders(string[] wildcards)
        {
            foreach (var folder in this.GetAllFolders())
            {
                // Each folder path is matched against the whole pattern list, so a folder matching
                // several patterns is still returned only once.
                if (CommandsService.FilterStrings(wildcards, new string[] { folder.FolderPath }))
                {
                    yield return folder;
                }
            }
        }

        /// <summary>
        /// Get all folders under a folder path.
        /// </summary>
        /// <param name="path">Parent path.</param>
        /// <returns>The subfolders.</returns>
        private IEnumerable<XAFolder> GetSubFolders(string path)
        {
            // Equivalent behaviors between regular input parameter and piped input is annoying
            // to justify all these input normalizations.
            path = NormalizePath(path).TrimEnd('/');

            foreach (var folder in this.GetAllFolders())
            {
                // The folder itself is excluded and descendants are found by a case-insensitive
                // prefix match on the normalized path followed by a separator.
                if ((0 != string.Compare(folder.FolderPath, path, StringComparison.CurrentCultureIgnoreCase)) &&
                     folder.FolderPath.StartsWith(path + "/", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!this.Recurse)
                    {
                        // The +1 skips the separator after the parent. For example, with path
                        // "Servers/A", "Servers/A/B" leaves "B" (one level, kept when not
                        // recursing), while "Servers/A/B/C" leaves "B/C" (two levels, skipped).
                        string subFolder = folder.FolderPath.Substring(path.Length + 1);
                        string[] level = subFolder.Split(new char[] { '/' });
                        if (level.Length > 1)
                        {
                            continue;
                        }
                    }

                    yield return folder;
                }
            }
        }

        /// <summary>
        /// Normalizes a folder path by replacing all backslashes with forward slashes.
        /// </summary>
        /// <param name="path">The path as entered by the user.</param>
        /// <returns>The path after normalization.</returns>
        internal static string NormalizePath(string path)
        {
            // Only the separator changes. Case and a leading or trailing slash are left as they
            // are.
            return path.Replace(@"\", "/");
        }

        /// <summary>
        /// Read the explicitly specified folders to the model.
        /// </summary>
        /// <param name="folders">The specified folder paths.</param>
        private IEnumerable<XAFolder> GetFoldersByName(string[] folders)
        {
            List<XAFolder> readFolders = new List<XAFolder>();
            foreach (string folder in folders)
            {
                string path = folder;
                // Only one leading "/" or "\" is removed. For example, "/Servers/X" becomes
                // "Servers/X", so lookups always see a root-relative path.
                if (path.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring(1);            
                }
                else if (path.StartsWith(@"\", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring(1);
                }
              
                // Some special processing
                if (this.CheckValidRootFolder(path))
                {
                    // Locate the folder to get its ID
                    UInt64 uid = FolderConverter.GetFolderUid(path, this.Handler);
                    // A uid of 0 means the folder was not found. It is left out of the result
                    // rather than added as an empty folder.
                    if (uid != 0)
                    {
                        // Add to the output queue
                        readFolders.Add(FolderConverter.ToXAFolder(path, uid));
                    }
                }
            }

            return readFolders;
        }

        /// <summary>
        /// Read all of the folders that are in the object model.
        /// </summary>
        private IEnumerable<XAFolder> GetAllFolders()
        {
            // The cache is filled once per model instance. Folders created or removed later
            // through this model are not reflected in it.
            if (this.allFoldersCache == null)
            {
                List<UInt64> folderList = new List<UInt64>();

                // Appropriate farm type for admin
                UInt32 adminType;
                UInt32[] localhostMasters;
                IMAResult imaResult = ImaInterop.ImaSystem.GetObrotroAdminType(out adminType, out localhostMasters);
                if (this.Handler.CheckImaError(imaResult, LocalizedStrings.ErrorReadingCurrentAdminData, "GetObrotroAdminType"))
                {
                    // Admin types 1 and 3 read every folder tree. Type 16 reads only the folders
                    // in the caller's own permission list. Any other type, or a failed admin-type
                    // read, leaves the list empty.
                    switch (adminType)
                    {
                        case 1:
                        case 3:
                            // Read ALL
                            this.GetServerFolderUids(0, folderList);
                            this.GetAppFolderUids(0, folderList);
                            this.GetWorkerGroupFolderUids(0, folderList);
                           break;

                        case 16:
                            // Read folders based on specified permissions
                            ImaFolderTask[] tasks;
                            ImaInterop.AdminTool.GetPermissionsForCurrentUser(out tasks);
                            foreach (ImaFolderTask folder in tasks)
                            {
                                // Only server and application folder uids are kept from the
                                // permission list, so worker group folders never appear for admin
                                // type 16.
                                if (ImaUtil.GetTypeFromUid(folder.FolderUid) == ImaUtil.ImaObjectCommonServerFolder ||
                                    ImaUtil.GetTypeFromUid(folder.FolderUid) == ImaUtil.ImaObjectCommonAppFolder)
                                {
                                    folderList.Add(folder.FolderUid);
                                }
                            }

                            break;

                        default:
                            // No permissions
                            break;
                    }
                }

                // GetFoldersByUid is an iterator, so what is cached is a deferred query. Every
                // enumeration of the cache looks up each folder path again.
                this.allFoldersCache = this.GetFoldersByUid(folderList);
            }

            return this.allFoldersCache;
        }

        /// <summary>
        /// Get the specific folders.
        /// </summary>
        /// <param name="uids">The folder uids.</param>
        /// <returns>The folders.</returns>
        private IEnumerable<XAFolder> GetFoldersByUid(IEnumerable<UInt64> uids)
        {
            if (uids != null)
            {
                foreach (UInt64 uid in uids)
                {
                    // Uids whose path cannot be read are skipped, so the output can be shorter
                    // than the input.
                    string folderPath = FolderConverter.GetFolderPath(uid, this.Handler);
                    if (folderPath != null)
                    {
                        yield return FolderConverter.ToXAFolder(folderPath, uid);
                    }
                }
            }
        }

        /// <summary>
        /// Get the folder (and any subfolders) of the specified Uid.
        /// </summary>
        /// <param name="uid">Starting uid or 0 for root folder.</param>
        /// <param name="uidList">The list to add found folders.</param>
        private void GetServerFolderUids(UInt64 uid, ICollection<UInt64> uidList)
        {
            // 0 stands for the root. The root is looked up and added first, so the list is in
            // depth-first pre-order with each parent before its subfolders.
            if (uid == 0)
            {
                if (!this.Handler.CheckImaError(
                        ImaInterop.ComSrv.GetRootFolderId(out uid),
                        LocalizedStrings.CannotFindFolderUid(uid),
                        "GetServerFolderUids",
                        uid))
                {
                    return;
                }
            }

            // The folder is added before its contents are read, so a folder whose enumeration
            // fails stays in the list without its children.
            uidList.Add(uid);

            ImaNode[] folderNodes;
            if (!this.Handler.CheckImaError(
                    ImaInterop.ComSrv.EnumerateFolder(uid, true, out folderNodes),
                LocalizedStrings.CannotFindFolderUid(uid),
                "GetServerFolderUids",
                uid))
            {
                return;
            }

            foreach (ImaNode node in folderNodes)
            {
                // Folders only
                if (ImaUtil.GetTypeFromUid(node.Uid) == ImaUtil.ImaObjectCommonServerFolder)
                {
                    this.GetServerFolderUids(node.Uid, uidList);
                }
            }
        }

        /// <summary>
        /// Get the folder (and any subfolders) of the specified Uid.
        /// </summary>
        /// <param name="uid">Starting uid or 0 for root folder.</param>
        /// <param name="uidList">The list to add found folders.</param>
        private void GetAppFolderUids(UInt64 uid, ICollection<UInt64> uidList)
        {
            if (uid == 0)
            {
                if (!this.Handler.CheckImaError(
                        ImaInterop.ComApp.GetRootFolderId(out uid),
                        LocalizedStrings.CannotFindFolderUid(uid),
                        "GetAppFolderUids",
                        uid))
                {
                    return;
                }
            }

            uidList.Add(uid);

            UInt64[] folderNodes;
            if (!this.Handler.CheckImaError(
                    ImaInterop.ComApp.EnumerateFolder(uid, true, out folderNodes),
                    LocalizedStrings.CannotFindFolderUid(uid),
                    "GetAppFolderUids",
                    uid))
            {
                return;
            }

            foreach (UInt64 node in folderNodes)
            {
                // Folders only
                if (ImaUtil.GetTypeFromUid(node) == ImaUtil.ImaObjectCommonAppFolder)
                {
                    this.GetAppFolderUids(node, uidList);
                }
            }
        }

        /// <summary>
        /// Get the folder (and any subfolders) of the specified Uid.
        /// </summary>
        /// <param name="uid">Starting uid or 0 for root folder.</param>
        /// <param name="uidList">The list to add found folders.</param>
        private void GetWorkerGroupFolderUids(UInt64 uid, ICollection<UInt64> uidList)
        {
            if (uid == 0)
            {
                if (!this.Handler.CheckImaError(
                        ImaInterop.WorkerGroup.GetRootFolderID(out uid),
                        LocalizedStrings.CannotFindFolderUid(uid),
                        "GetWorkerGroupFolderUids",
                        uid))
                {
                    return;
                }
            }

            uidList.Add(uid);

            WorkerGroupFolder workerGroupFolder;
            if (!this.Handler.CheckImaError(
                    ImaInterop.WorkerGroup.ReadFolder(uid, out workerGroupFolder),
                    LocalizedStrings.CannotFindFolderUid(uid),
                    "GetWorkerGroupFolderUids",
                    uid))
            {
                return;
            }

            // Worker group folders carry their children directly, so no type filter is needed when
            // recursing.
            foreach (UInt64 subFolder in workerGroupFolder.SubFolderUIDs)
            {
                this.GetWorkerGroupFolderUids(subFolder, uidList);
            }
        }

        /// <summary>
        /// Check for valid requests to add root folders as an argument.
        /// </summary>
        /// <param name="path">Folder specifier to check.</param>
        /// <returns>Failure if an attempt is made to find a root folder.</returns>
        private bool CheckValidRootFolder(string path)
        {
            if (CommandsService.IsId(path))
            {
                return true;
            }

            if (FolderConverter.IsApplicationFolder(path))
            {
                return true;
            }
            else if (FolderConverter.IsServerFolder(path))
            {
                return true;
            }
            else if (FolderConverter.IsWorkerGroupFolder(path))
            {
                return true;
            }
            else
            {
                this.Handler.AddError(LocalizedStrings.InvalidFolderName("Applications, Servers, WorkerGroups"), "BadFolderType", IMAResult.Failure, path);
                return false;
            }
        }

        /// <summary>
        /// Remove farm folders supporting Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="path">The folder path to remove.</param>
        private void RemoveFolder(string path)
        {
            // Only a removal that succeeded is echoed back. Root, lookup and bad-type failures
            // each record their own error.
            bool removed = false;

            if (FolderConverter.IsApplicationFolder(path))
            {
                removed = this.RemoveAppFolder(path);
            }
            else if (FolderConverter.IsServerFolder(path))
            {
                removed = this.RemoveServerFolder(path);
            }
            else if (FolderConverter.IsWorkerGroupFolder(path))
            {
                removed = this.RemoveWorkerGroupFolder(path);
            }
            else
            {
                WriteInvalidFolderError(path, this.Handler);
            }

            if (removed)
            {
                this.Handler.AddPassThruItem(path);
            }
        }

        /// <summary>
        /// Move Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="path">The folder path to move.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        private void MoveFolder(string path, string toFolderPath, bool force)
        {
            if (path == null)
            {
                return;
            }

            string newPath = null;
            if (FolderConverter.IsApplicationFolder(path))
            {
                newPath = this.MoveAppFolder(path, toFolderPath, force);
            }
            else if (FolderConverter.IsServerFolder(path))
            {
                newPath = this.MoveServerFolder(path, toFolderPath, force);
            }
            else if (FolderConverter.IsWorkerGroupFolder(path))
            {
                newPath = this.MoveWorkerGroupFolder(path, toFolderPath, force);
            }
            else
            {
                WriteInvalidFolderError(path, this.Handler);
            }

            // The echoed path is the folder's path after the move, not the requested source path.
            if (newPath != null)
            {
                this.Handler.AddPassThruItem(newPath);
            }
        }        

        /// <summary>
        /// Copy Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="path">The folder path to copy.</param>
        /// <param name="toFolderPath">The target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        private void CopyFolder(string path, string toFolderPath, bool force)
        {
            if (path == null)
            {
                return;
            }

            string newPath = null;
            if (FolderConverter.IsApplicationFolder(path))
            {
                newPath = this.CopyAppFolder(path, toFolderPath, force);
            }
            else if (FolderConverter.IsServerFolder(path))
            {
                newPath = this.CopyServerFolder(path, toFolderPath, force);
            }
            else if (FolderConverter.IsWorkerGroupFolder(path))
            {
                newPath = this.CopyWorkerGroupFolder(path, toFolderPath, force);
            }
            else
            {
                WriteInvalidFolderError(path, this.Handler);
            }

            if (newPath != null)
            {
                this.Handler.AddPassThruItem(newPath);
            }
        }

        /// <summary>
        /// Create Server, Application and WorkerGroup folders.
        /// </summary>
        /// <param name="path">The folder path to create.</param>
        /// <param name="copyPerms">If true, copy administrator permissions from the parent folder.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        private void NewFolder(string path, bool copyPerms, bool force)
        {
            bool created = false;
            // The type is decided from the parent path, since the new folder does not exist yet.
            // The parent is also the permission source when copyPerms is set.
            string newFolderParentPath = FolderConverter.GetParentPath(path);

            LocalTrace.TraceInformation(LocalizedStrings.WritingFolderData);
            if (FolderConverter.IsApplicationFolder(newFolderParentPath))
            {
                created = CreateAppFolder(path, copyPerms ? newFolderParentPath : null, force, this.Handler);
            }
            else if (FolderConverter.IsServerFolder(newFolderParentPath))
            {
                created = CreateServerFolder(path, copyPerms ? newFolderParentPath : null, force, this.Handler);
            }
            else if (FolderConverter.IsWorkerGroupFolder(newFolderParentPath))
            {
                created = CreateWorkerGroupFolder(path, copyPerms ? newFolderParentPath : null, force, this.Handler);
            }
            else
            {
                WriteInvalidFolderError(path, this.Handler);
            }

            if (created)
            {
                this.Handler.AddPassThruItem(path);
            }
        }

        /// <summary>
        /// Move Application to a new folder.
        /// </summary>
        /// <param name="name">Application name to move.</param>
        /// <param name="toFolderPath">Path of new folder.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        private void MoveApp(string name, string toFolderPath, bool force)
        {
            // A name that does not resolve ends here; the lookup is expected to record its own
            // error.
            ImaCommonAppDetailsV1 existingApp = AppConverter.GetCommonApp(name, this.Handler);
            if (existingApp == null)
            {
                return;
            }

            string browserName = existingApp.App.BrowserName;

            // Application ID
            UInt64 appId = existingApp.App.ApplicationId;

            // Current app folder 
            UInt64 currentFolderUid = existingApp.App.CommonAppFolder;

            // Uid of target folder (create if necessary)
            UInt64 toFolderUid = FolderConverter.GetAppFolderUid(toFolderPath, force, this.Handler);
            if (toFolderUid == 0)
            {
                return;
            }

            // An application already in the target folder counts as moved and is reported without
            // any call to the server.
            bool wasMoved = true;
            if (currentFolderUid != toFolderUid)
            {
                // Move published app
                LocalTrace.TraceInformation(LocalizedStrings.DebugMovingApp);
                wasMoved = this.Handler.CheckImaError(
                    ImaInterop.ComApp.MoveApplication(appId, currentFolderUid, toFolderUid),
                    LocalizedStrings.CannotMoveAppName(browserName),
                    "MoveApplication",
                    browserName);
            }

            if (wasMoved)
            {
                // Add the application name to the output list
                this.Handler.AddPassThruItem(browserName);
            }
        }

        /// <summary>
        /// Message for a folder path that is a bad folder type.
        /// </summary>
        /// <param name="path">The path with the error.</param>
        /// <param name="handler">Error handler to use.</param>
        internal static void WriteInvalidFolderError(string path, ErrorHandler handler)
        {
            handler.AddError(LocalizedStrings.InvalidFolderName("Applications, Servers, WorkerGroups"), "BadFolderType", IMAResult.Failure, path);
        }

        /// <summary>
        /// Removes the Server folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param> 
        private bool RemoveServerFolder(string path)
        {
            // Read the root folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            if (FolderConverter.IsRootFolder(path, "Servers"))
            {
                // The three root folders cannot be removed. The check runs before any lookup, so
                // no uid is read for them.
                this.Handler.AddError(LocalizedStrings.CannotRemoveRootFolder, "RemoveRootFolder", IMAResult.Failure, path);
                return false;
            }

            UInt64 uid = FolderConverter.GetServerFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return false;
            }

            // Remove folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugRemovingFolder);
            return this.Handler.CheckImaError(
                    ImaInterop.ComSrv.DeleteFolder(uid),
                    LocalizedStrings.ErrorRemovingFolder(path),
                    "RemoveServerFolder",
                    path);

        }

        /// <summary>
        /// Removes the Application folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>        
        private bool RemoveAppFolder(string path)
        {
            // Read the root folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            if (FolderConverter.IsRootFolder(path, "Applications"))
            {
                this.Handler.AddError(LocalizedStrings.CannotRemoveRootFolder, "MoveRootFolder", IMAResult.Failure, path);
                return false;
            }

            UInt64 uid = FolderConverter.GetAppFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return false;
            }

            // Remove folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugRemovingFolder);
            return this.Handler.CheckImaError(
                ImaInterop.ComApp.DeleteFolder(uid),
                LocalizedStrings.ErrorRemovingFolder(path),
                "RemoveAppFolder",
                path);
        }

        /// <summary>
        /// Removes the WorkerGroup folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>        
        private bool RemoveWorkerGroupFolder(string path)
        {
            // Read the root folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            if (FolderConverter.IsRootFolder(path, "WorkerGroups"))
            {
                this.Handler.AddError(LocalizedStrings.CannotRemoveRootFolder, "MoveRootFolder", IMAResult.Failure, path);
                return false;
            }

            UInt64 uid = FolderConverter.GetWorkerGroupFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return false;
            }

            // Remove folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugRemovingFolder);
            return this.Handler.CheckImaError(
                ImaInterop.WorkerGroup.DeleteFolder(uid),
                LocalizedStrings.ErrorRemovingFolder(path),
                "DeleteFolder",
                path);
        }

        /// <summary>
        /// Moves the Server folder specified by the folder path to another folder.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="toFolderPath">Target folder path.</param> 
        /// <param name="force">If true, create the folder if it doesn't exist.</param>
        /// <returns>The new path for the folder.</returns>
        private string MoveServerFolder(string path, string toFolderPath, bool force)
        {
            // Server folder Uids
            if (FolderConverter.IsRootFolder(path, "Servers"))
            {
                this.Handler.AddError(LocalizedStrings.CannotMoveRootFolder, "MoveRootFolder", IMAResult.Failure, path);
                return null;
            }

            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            UInt64 uid = FolderConverter.GetServerFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return null;
            }

            string parentPath = FolderConverter.GetParentPath(path);
            UInt64 parentUid = FolderConverter.GetServerFolderUid(parentPath, false, this.Handler);
            if (parentUid == 0)
            {
                return null;
            }

            // The target folder is looked up with force, so a missing target may be created before
            // the move. A failure after that point does not remove it.
            UInt64 newParentUid = FolderConverter.GetServerFolderUid(toFolderPath, force, this.Handler);
            if (newParentUid == 0)
            {
                return null;
            }

            // When the folder is already under the target, no move is made and its current path is
            // still returned as success.
            if (newParentUid != parentUid)
            {
                LocalTrace.TraceInformation(LocalizedStrings.DebugMovingFolder);
                if (!this.Handler.CheckImaError(
                    ImaInterop.ComSrv.MoveFolder(uid, parentUid, newParentUid),
                    LocalizedStrings.ErrorMovingFolder(path),
                    "MoveServerFolder",
                    path))
                {
                    return null;
                }
            }

            // Get the new full path with the potentially new name.
            return FolderConverter.GetServerFolderPath(uid, this.Handler);
        }

        /// <summary>
        /// Copy the Server folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="toFolderPath">Target folder path.</param> 
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        /// <returns>The new path for the folder.</returns>
        private string CopyServerFolder(string path, string toFolderPath, bool force)
        {
            if (FolderConverter.IsRootFolder(path, "Servers"))
            {
                this.Handler.AddError(LocalizedStrings.CannotCopyRootFolder, "CopyRootFolder", IMAResult.Failure, path);
                return null;
            }

            UInt64 sourceFolderUid = FolderConverter.GetServerFolderUid(path, false, this.Handler);
            if (sourceFolderUid == 0)
            {
                return null;
            }

            // path and toFolderPath may be ID strings, so get friendly paths
            if (CommandsService.IsId(path))
            {
                path = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(path), this.Handler);
            }

            if (CommandsService.IsId(toFolderPath))
            {
                toFolderPath = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(toFolderPath), this.Handler);
            }

            string sourceFolderPath = FolderConverter.GetParentPath(path);
            // dontCopyName keeps the leading separator. For example, path "Servers/A/B" has parent
            // "Servers/A", giving "/B"; with target "Servers/C" the new path is "Servers/C/B".
            string dontCopyName = path.Substring(sourceFolderPath.Length);
            UInt64 copyToFolderUid = FolderConverter.GetServerFolderUid(toFolderPath, force, this.Handler);
            if (copyToFolderUid == 0)
            {
                return null;
            }

            // Copies are refused across folder types. The type is compared from the uids, not from
            // the paths.
            if (ImaUtil.GetTypeFromUid(sourceFolderUid) != ImaUtil.GetTypeFromUid(copyToFolderUid))
            {
                this.Handler.AddError(LocalizedStrings.CannotCopyDifferentFolderTypes, "CopyServerFolder", IMAResult.Failure, path);
                return null;
            }

            string newFolderPath = toFolderPath + dontCopyName;

            // Copy folder (non-recursive)
            if (!CreateServerFolder(newFolderPath, path, false, this.Handler))
            {
                return null;
            }

            return newFolderPath;
        }

        /// <summary>
        /// Moves the Application folder specified by the folder path to another folder.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="toFolderPath">Target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        /// <returns>The new path for the folder.</returns>
        private string MoveAppFolder(string path, string toFolderPath, bool force)
        {
            // App folder Uids
            if (FolderConverter.IsRootFolder(path, "Applications"))
            {
                this.Handler.AddError(LocalizedStrings.CannotMoveRootFolder, "MoveRootFolder", IMAResult.Failure, path);
                return null;
            }

            // Read the folder and up stats
            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            UInt64 uid = FolderConverter.GetAppFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return null;
            }

            // Application and worker group moves read the parent uid with GetParentUid, while
            // server moves look up the parent path by type.
            UInt64 parentUid = FolderConverter.GetParentUid(path, this.Handler);
            if (parentUid == 0)
            {
                return null;
            }

            UInt64 newParentUid = FolderConverter.GetAppFolderUid(toFolderPath, force, this.Handler);
            if (newParentUid == 0)
            {
                return null;
            }

            // Move folder
            if (newParentUid != parentUid)
            {
                LocalTrace.TraceInformation(LocalizedStrings.DebugMovingFolder);
                if (!this.Handler.CheckImaError(
                        ImaInterop.ComApp.MoveFolder(uid, parentUid, newParentUid),
                        LocalizedStrings.ErrorMovingFolder(path),
                        "MoveAppFolder",
                        path))
                {
                    return null;
                }
            }

            // Get the new full path with the potentially new name.
            return FolderConverter.GetAppFolderPath(uid, this.Handler);
        }

        /// <summary>
        /// Moves the WorkerGroup folder specified by the folder path to another folder.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="toFolderPath">Target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        /// <returns>The new path for the folder.</returns>
        private string MoveWorkerGroupFolder(string path, string toFolderPath, bool force)
        {
            // Root folder
            if (FolderConverter.IsRootFolder(path, "WorkerGroups"))
            {
                this.Handler.AddError(LocalizedStrings.CannotMoveRootFolder, "MoveRootFolder", IMAResult.Failure, path);
                return null;
            }

            // Read the folder and up stats
            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            UInt64 uid = FolderConverter.GetWorkerGroupFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return null;
            }

            UInt64 parentUid = FolderConverter.GetParentUid(path, this.Handler);
            if (parentUid == 0)
            {
                return null;
            }

            UInt64 newParentUid = FolderConverter.GetWorkerGroupFolderUid(toFolderPath, force, this.Handler);
            if (newParentUid == 0)
            {
                return null;
            }

            // Move folder
            if (newParentUid != parentUid)
            {
                LocalTrace.TraceInformation(LocalizedStrings.DebugMovingFolder);
                if (!this.Handler.CheckImaError(
                    ImaInterop.WorkerGroup.MoveFolder(uid, parentUid, newParentUid),
                            LocalizedStrings.ErrorMovingFolder(path),
                            "MoveFolder",
                            path))
                {
                    return null;
                }
            }

            // Get the new full path with the potentially new name.
            return FolderConverter.GetWorkerGroupFolderPath(uid, this.Handler);
        }

        /// <summary>
        /// Copy the Application folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="toFolderPath">Target folder path.</param>
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        /// <returns>The new path for the folder.</returns>
        private string CopyAppFolder(string path, string toFolderPath, bool force)
        {
            if (FolderConverter.IsRootFolder(path, "Applications"))
            {
                this.Handler.AddError(LocalizedStrings.CannotCopyRootFolder, "CopyRootFolder", IMAResult.Failure, path);
                return null;
            }

            UInt64 sourceFolderUid = FolderConverter.GetAppFolderUid(path, false, this.Handler);
            if (sourceFolderUid == 0)
            {
                return null;
            }

            // path and toFolderPath may be ID strings, so get friendly paths
            if (CommandsService.IsId(path))
            {
                path = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(path), this.Handler);
            }

            if (CommandsService.IsId(toFolderPath))
            {
                toFolderPath = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(toFolderPath), this.Handler);
            }

            string sourceFolderPath = FolderConverter.GetParentPath(path);
            string dontCopyName = path.Substring(sourceFolderPath.Length);
            UInt64 copyToFolderUid = FolderConverter.GetAppFolderUid(toFolderPath, force, this.Handler);
            if (copyToFolderUid == 0)
            {
                return null;
            }

            if (ImaUtil.GetTypeFromUid(sourceFolderUid) != ImaUtil.GetTypeFromUid(copyToFolderUid))
            {
                this.Handler.AddError(LocalizedStrings.CannotCopyDifferentFolderTypes, "CopyAppFolder", IMAResult.Failure, path);
                return null;
            }

            string newFolderPath = toFolderPath + dontCopyName;

            // Copy folder (non-recursive)
            if (!CreateAppFolder(newFolderPath, path, false, this.Handler))
            {
                return null;
            }

            return newFolderPath;
        }

        /// <summary>
        /// Copy the WorkerGroup folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="toFolderPath">Target folder path.</param>        
        /// <param name="force">If true, create the target folder if it doesn't exist.</param>
        /// <returns>The new path for the folder.</returns>
        private string CopyWorkerGroupFolder(string path, string toFolderPath, bool force)
        {
            if (FolderConverter.IsRootFolder(path, "WorkerGroups"))
            {
                this.Handler.AddError(LocalizedStrings.CannotCopyRootFolder, "CopyRootFolder", IMAResult.Failure, path);
                return null;
            }

            UInt64 sourceFolderUid = FolderConverter.GetWorkerGroupFolderUid(path, false, this.Handler);
            if (sourceFolderUid == 0)
            {
                return null;
            }

            // path and toFolderPath may be ID strings, so get friendly paths
            if (CommandsService.IsId(path))
            {
                path = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(path), this.Handler);
            }

            if (CommandsService.IsId(toFolderPath))
            {
                toFolderPath = FolderConverter.GetFolderPath(ImaUtil.UidStringToUInt64(toFolderPath), this.Handler);
            }

            string sourceFolderPath = FolderConverter.GetParentPath(path);
            string dontCopyName = path.Substring(sourceFolderPath.Length);
            UInt64 copyToFolderUid = FolderConverter.GetWorkerGroupFolderUid(toFolderPath, force, this.Handler);
            if (copyToFolderUid == 0)
            {
                return null;
            }

            if (ImaUtil.GetTypeFromUid(sourceFolderUid) != ImaUtil.GetTypeFromUid(copyToFolderUid))
            {
                this.Handler.AddError(LocalizedStrings.CannotCopyDifferentFolderTypes, "CopyWorkerGroupFolder", IMAResult.Failure, path);
                return null;
            }

            string newFolderPath = toFolderPath + dontCopyName;

            // Copy folder (non-recursive)
            if (!CreateWorkerGroupFolder(newFolderPath, path, false, this.Handler))
            {
                return null;
            }

            return newFolderPath;
        }

        /// <summary>
        /// Create a new Server folder.
        /// </summary>
        /// <param name="path">New folder path.</param>
        /// <param name="copyPerms">Path of folder to copy permissions from (null if no permissions should be copied).</param>
        /// <param name="force">If true, create the folder if it doesn't exist.</param>
        /// <param name="handler">Error handler to use.</param>
        /// <returns>True if the folder was created or already exists, False if folder creation failed.</returns>
        internal static bool CreateServerFolder(string path, string copyPerms, bool force, ErrorHandler handler)
        {
            string parentFolderPath = FolderConverter.GetParentPath(path);
            // The +1 skips the separator. For example, "Servers/X/New" has parent "Servers/X" and
            // new name "New".
            string newFolderName = path.Substring(parentFolderPath.Length + 1);
            UInt64 parentFolderUid = FolderConverter.GetServerFolderUid(parentFolderPath, force, handler);
            if (parentFolderUid == 0)
            {
                return false;
            }

            // Now ready to create the new folder
            UInt64 newFolderUid;
            if (!handler.CheckImaError(
                        ImaInterop.ComSrv.CreateFolder(parentFolderUid, newFolderName, out newFolderUid),
                        LocalizedStrings.ErrorCreatingFolderPath(path),
                        "CreateFolder",
                        path))
            {
                return false;
            }

            if (copyPerms != null)
            {
                // Find the source folder to copy the permissions
                UInt64 sourceFolderUid = 0;
                // When the permission source is the parent, its uid is reused. Any other source
                // path is looked up with force and could be created by that lookup.
                if (copyPerms.Equals(parentFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    // No searching, just use the parent
                    sourceFolderUid = parentFolderUid;
                }
                else
                {
                    // Find the specified folder
                    sourceFolderUid = FolderConverter.GetServerFolderUid(copyPerms, force, handler);
                }

                // The folder already exists at this point. Returning false only keeps it out of
                // the output; it is not removed.
                if (sourceFolderUid == 0)
                {
                    return false;
                }

                // Errors from copying permissions are recorded but do not change the result. The
                // folder still counts as created.
                CopyFolderPerms(sourceFolderUid, newFolderUid, handler);
            }

            return true;
        }

        /// <summary>
        /// Create a new Application folder.
        /// </summary>
        /// <param name="path">New folder path.</param>
        /// <param name="copyPerms">Path of folder to copy permissions from (null if no permissions should be copied).</param>
        /// <param name="force">If true, create the folder if it doesn't exist.</param>
        /// <param name="handler">Error handler to use.</param>
        /// <returns>True if the folder was created or already exists, False if folder creation failed.</returns>
        internal static bool CreateAppFolder(string path, string copyPerms, bool force, ErrorHandler handler)
        {
            string parentFolderPath = FolderConverter.GetParentPath(path);
            string newFolderName = path.Substring(parentFolderPath.Length + 1);
            UInt64 parentFolderUid = FolderConverter.GetAppFolderUid(parentFolderPath, force, handler);
            if (parentFolderUid == 0)
            {
                return false;
            }

            // Now ready to create the new folder
            UInt64 newFolderUid;
            if (!handler.CheckImaError(
                        ImaInterop.ComApp.CreateFolder(parentFolderUid, newFolderName, out newFolderUid),
                        LocalizedStrings.ErrorCreatingFolderPath(path),
                        "CreateFolder",
                        path))
            {
                return false;
            }

            if (copyPerms != null)
            {
                // Find the source folder to copy the permissions
                UInt64 sourceFolderUid = 0;
                if (copyPerms.Equals(parentFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    // No searching, just use the parent
                    sourceFolderUid = parentFolderUid;
                }
                else
                {
                    // Find the specified folder
                    sourceFolderUid = FolderConverter.GetAppFolderUid(copyPerms, force, handler);
                }

                if (sourceFolderUid == 0)
                {
                    return false;
                }

                CopyFolderPerms(sourceFolderUid, newFolderUid, handler);
            }

            return true;
        }


        /// <summary>
        /// Create a new WorkerGroup folder.
        /// </summary>
        /// <param name="path">New folder path.</param>
        /// <param name="copyPerms">Path of folder to copy permissions from (null if no permissions should be copied).</param>
        /// <param name="force">If true, create the folder if it doesn't exist.</param>
        /// <param name="handler">Error handler to use.</param>
        /// <returns>True if the folder was created or already exists, False if folder creation failed.</returns>
        internal static bool CreateWorkerGroupFolder(string path, string copyPerms, bool force, ErrorHandler handler)
        {
            string parentFolderPath = FolderConverter.GetParentPath(path);
            string newFolderName = path.Substring(parentFolderPath.Length + 1);
            UInt64 parentFolderUid = FolderConverter.GetWorkerGroupFolderUid(parentFolderPath, force, handler);
            if (parentFolderUid == 0)
            {
                return false;
            }

            // Now ready to create the new folder
            UInt64 newFolderUid;
            if (!handler.CheckImaError(
                        ImaInterop.WorkerGroup.CreateFolder(parentFolderUid, newFolderName, out newFolderUid),
                        LocalizedStrings.ErrorCreatingFolderPath(path),
                        "CreateFolder",
                        path))
            {
                return false;
            }

            if (copyPerms != null)
            {              
                // Find the source folder to copy the permissions
                UInt64 sourceFolderUid = 0;
                if (copyPerms.Equals(parentFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    // No searching, just use the parent
                    sourceFolderUid = parentFolderUid;
                }
                else
                {
                    // Find the specified folder
                    sourceFolderUid = FolderConverter.GetWorkerGroupFolderUid(copyPerms, force, handler);
                }

                if (sourceFolderUid == 0)
                {
                    return false;
                }

                CopyFolderPerms(sourceFolderUid, newFolderUid, handler);
            }

            return true;
        }

        /// <summary>
        /// Copy the permissions of one folder to another folder.
        /// </summary>
        /// <param name="sourceUid">Folder to read permissions from.</param>
        /// <param name="targetuid">Folder to write permissions to.</param>
        /// <param name="handler">Error handler to use.</param>
        private static void CopyFolderPerms(UInt64 sourceUid, UInt64 targetuid, ErrorHandler handler)
        {
            CapPerm[] sourcePerms = null;

            // Get all of the admins that have permissions to the source folder.
            if (!handler.CheckImaError(
                    ImaInterop.Group.GetPermissionsForGroup(sourceUid, out sourcePerms),
                    LocalizedStrings.ErrorEnumeratingAdministratorsForFolder(String.Empty),
                    "GetPermissionsForGroup",
                    sourceUid))
            {
                // If the source permissions cannot be read, the new folder keeps no copied
                // permissions and the caller still sees success.
                return;
            }

            // Move all the permissions to an Admin0:[capId, capId] mapping to easily
            // set all of the capability bits to the target folder.
            Dictionary<UInt64, List<UInt32>> caps = new Dictionary<UInt64, List<UInt32>>();
            foreach (CapPerm sourcePerm in sourcePerms)
            {
                foreach (UInt64 adminUid in sourcePerm.AdminUids)
                {
                    List<UInt32> permsForAdmin = null;
                    if (!caps.TryGetValue(adminUid, out permsForAdmin))
                    {
                        permsForAdmin = new List<UInt32>();
                        caps.Add(adminUid, permsForAdmin);
                    }

                    permsForAdmin.Add(sourcePerm.CapId);
                }
            }

            // Iterate all of the admins that have a bit on the source folder
            // and foreach fetch the folders that they are a member of.
            // Then add the target folder into the ImaAdminUpdateInfo.Folders array
            // and save the changes back to the DS.
            foreach (UInt64 admin in caps.Keys)
            {
                ImaAdminUpdateInfo info;
                if (handler.CheckImaError(
                        ImaInterop.AdminTool.GetPrivilege3(admin, out info),
                        LocalizedStrings.CannotFindAdministratorUid(admin),
                        "GetPrivilege3",
                        admin))
                {
                    // The new folder is appended to the admin's existing folder list, so the
                    // admin's other folder rights are kept when the whole record is written back.
                    List<ImaFolderTask> folders = new List<ImaFolderTask>(info.Folders);
                    folders.Add(new ImaFolderTask() { FolderUid = targetuid, TaskArray = caps[admin].ToArray() });
                    info.Folders = folders.ToArray();
                    // Each admin is updated on its own. A failure is recorded for that admin, and
                    // the others are still processed.
                    handler.CheckImaError(
                        ImaInterop.AdminTool.SetPrivilege3(admin, info),
                        LocalizedStrings.CannotFindAdministratorUid(admin),
                        "SetPrivilege3",
                        admin);
               }
            }
        }

        /// <summary>
        /// Renames the Server folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="newName">New folder name.</param>
        private void RenameServerFolder(string path, string newName)
        {
            // Read the root folder
            LocalTrace.TraceInformation(LocalizedStrings.DebugReadingFolder);
            if (FolderConverter.IsRootFolder(path, "Servers"))
            {
                this.Handler.AddError(LocalizedStrings.CannotRenameRootFolder, "RenameRootFolder", IMAResult.Failure, path);
                return;
            }

            UInt64 uid = FolderConverter.GetServerFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return;
            }

            // Rename the subfolder
            LocalTrace.TraceInformation(LocalizedStrings.WritingFolderData);
            if (this.Handler.CheckImaError(
                    ImaInterop.ComSrv.RenameFolder(uid, newName),
                    LocalizedStrings.ErrorRenamingFolder(path),
                    "RenameServerFolder",
                    path))
            {
                // The path is read back from the uid so the output shows the renamed folder's full
                // path.
                string fullPath = FolderConverter.GetServerFolderPath(uid, this.Handler);
                this.Handler.AddPassThruItem(fullPath);
            }
        }

        /// <summary>
        /// Renames the Application folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="newName">New folder name.</param>
        private void RenameAppFolder(string path, string newName)
        {
            // Read the root folder
            if (FolderConverter.IsRootFolder(path, "Applications"))
            {
                this.Handler.AddError(LocalizedStrings.CannotRemoveRootFolder, "RenameRootFolder", IMAResult.Failure, path);
                return;
            }

            UInt64 uid = FolderConverter.GetAppFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return;
            }

            // Rename the subfolder
            if (this.Handler.CheckImaError(
                    ImaInterop.ComApp.RenameFolder(uid, newName),
                    LocalizedStrings.ErrorRenamingFolder(path),
                    "RenameAppFolder",
                    path))
            {
                string fullPath = FolderConverter.GetAppFolderPath(uid, this.Handler);
                this.Handler.AddPassThruItem(fullPath);
            }
        }

        /// <summary>
        /// Renames the WorkerGroup folder specified by the folder path.
        /// </summary>
        /// <param name="path">Folder path (not root).</param>
        /// <param name="newName">New folder name.</param>
        private void RenameWorkerGroupFolder(string path, string newName)
        {
            // Read the root folder
            if (FolderConverter.IsRootFolder(path, "WorkerGroups"))
            {
                this.Handler.AddError(LocalizedStrings.CannotRemoveRootFolder, "RenameRootFolder", IMAResult.Failure, path);
                return;
            }

            UInt64 uid = FolderConverter.GetWorkerGroupFolderUid(path, false, this.Handler);
            if (uid == 0)
            {
                return;
            }

            // Rename the subfolder
            if (this.Handler.CheckImaError(
                    ImaInterop.WorkerGroup.RenameFolder(uid, newName),
                    LocalizedStrings.ErrorRenamingFolder(path),
                    "RenameWorkerGroupFolder",
                    path))
            {
                string fullPath = FolderConverter.GetWorkerGroupFolderPath(uid, this.Handler);
                this.Handler.AddPassThruItem(fullPath);
            }
        }
    }
}

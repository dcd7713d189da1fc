// Stand-in for the server folders of the XenApp farm: the folder calls of the common server
// subsystem (IComSrv) on the farm's server folder tree, whose root is the one server folder the
// farm always had, and the folder each server lives in (the root until it is moved).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmCommonServers
    {
        // IMA_EVENT_GET_FOLDER_UID
        [EventHandler(0x005a, Routing = EventRouting.Best)]
        IMAResult GetFolderId(string name, out ulong folderUid);

        // IMA_EVENT_GET_ROOT_FOLDER_UID
        [EventHandler(0x0023, Routing = EventRouting.Best)]
        IMAResult GetRootFolderId(out ulong rootFolderUid);

        // IMA_EVENT_ENUM_FOLDER
        [EventHandler(0x000d)]
        IMAResult EnumerateFolder(ulong folderUid, bool subfoldersOnly, out ImaNode[] nodes);

        // IMA_EVENT_CREATE_FOLDER
        [EventHandler(0x0005)]
        IMAResult CreateFolder(ulong parentUid, string newFolderName, out ulong folderUid);

        // IMA_EVENT_MOVE_FOLDER
        [EventHandler(0x004a)]
        IMAResult MoveFolder(ulong folderUid, ulong parentUid, ulong targetUid);

        // IMA_EVENT_DELETE_FOLDER
        [EventHandler(0x000b)]
        IMAResult DeleteFolder(ulong folderUid);

        // IMA_EVENT_MOVE_FOLDER_MEMBERS
        [EventHandler(0x100A, Routing = EventRouting.Best)]
        IMAResult MoveFolderMembers(ulong[] folderUids, ulong parentUid, ulong targetUid, out int[] results);

        // IMA_EVENT_GET_SN_BY_HID
        [EventHandler(0x002d, Routing = EventRouting.Best)]
        IMAResult GetServerNameByHostId(uint hostId, out string serverName);
    }

    internal sealed partial class CommonServerService
    {
        private readonly FarmFolderTree folders = new FarmFolderTree(ServerService.RootFolderName, ImaUtil.ImaObjectCommonServerFolder, "Datacenter", "Branch");

        /// <summary>The folder of each server that has left the root folder, by host id.</summary>
        private readonly Dictionary<uint, ulong> serverFolders = new Dictionary<uint, ulong>();

        internal FarmFolderTree Folders
        {
            get { return this.folders; }
        }

        internal ulong FolderOf(FarmHost host)
        {
            lock (this.serverFolders)
            {
                ulong folderUid;
                return this.serverFolders.TryGetValue(host.Id, out folderUid) ? folderUid : this.folders.RootUid;
            }
        }

        public IMAResult GetFolderId(string name, out ulong folderUid)
        {
            folderUid = this.folders.Find(name);
            return folderUid == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult GetRootFolderId(out ulong rootFolderUid)
        {
            rootFolderUid = this.folders.RootUid;
            return IMAResult.Success;
        }

        /// <summary>The subfolders of a folder and, unless only those are asked for, its servers.</summary>
        public IMAResult EnumerateFolder(ulong folderUid, bool subfoldersOnly, out ImaNode[] nodes)
        {
            nodes = new ImaNode[0];
            if (!this.folders.Contains(folderUid))
                return IMAResult.EntryNotFound;
            List<ImaNode> found = this.folders.ChildrenOf(folderUid).Select(uid => new ImaNode { Uid = uid, Name = this.folders.NameOf(uid) }).ToList();
            if (!subfoldersOnly)
                found.AddRange(this.farm.Hosts.Where(h => FolderOf(h) == folderUid).Select(h => new ImaNode { Uid = h.Uid, Name = h.Name }));
            nodes = found.ToArray();
            return IMAResult.Success;
        }

        public IMAResult CreateFolder(ulong parentUid, string newFolderName, out ulong folderUid)
        {
            return this.folders.Create(parentUid, newFolderName, out folderUid);
        }

        public IMAResult MoveFolder(ulong folderUid, ulong parentUid, ulong targetUid)
        {
            return this.folders.Move(folderUid, parentUid, targetUid);
        }

        /// <summary>Only a folder that holds no servers and no folders can go.</summary>
        public IMAResult DeleteFolder(ulong folderUid)
        {
            return this.folders.Delete(folderUid, this.farm.Hosts.Any(h => FolderOf(h) == folderUid));
        }

        /// <summary>
        /// Moves servers (named by a UID of theirs, whose host part is the server's host id) from
        /// one folder to another, with a result for each.
        /// </summary>
        public IMAResult MoveFolderMembers(ulong[] folderUids, ulong parentUid, ulong targetUid, out int[] results)
        {
            results = new int[0];
            if (!this.folders.Contains(parentUid) || !this.folders.Contains(targetUid))
                return IMAResult.EntryNotFound;
            results = folderUids.Select(uid =>
            {
                FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Id == ImaUtil.GetHostIdFromUid(uid));
                if (host == null || FolderOf(host) != parentUid)
                    return IMAResult.EntryNotFound.Value;
                lock (this.serverFolders)
                    this.serverFolders[host.Id] = targetUid;
                return IMAResult.Success.Value;
            }).ToArray();
            return IMAResult.Success;
        }

        public IMAResult GetServerNameByHostId(uint hostId, out string serverName)
        {
            FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Id == hostId);
            serverName = host == null ? String.Empty : host.Name;
            return host == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }
    }
}

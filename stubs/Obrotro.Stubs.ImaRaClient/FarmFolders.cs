// Stand-in for the folder tree of the XenApp farm behind the native remote access client: the
// application and server folder trees (FarmFolderTree, held by FarmApplications and
// CommonServerService; the worker-group folders are WorkerGroupService's) and the group subsystem
// (IGroup), which finds a folder of any tree by its path and lists the administrators' tasks on a
// folder. Only the calls that the folder and administrator jobs make are served. Each is declared
// below as the product's interface declares it (subsystem, event code, parameters), so requests
// and replies go through the product's own marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.SubSystems;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>
    /// One folder tree of the farm: folders by UID, each with its name and parent. The root keeps
    /// the UID the farm always had (host 1, the folder type, id 1). A folder's DN is the path of
    /// names from the root, e.g. "Servers/Datacenter/Rack1".
    /// </summary>
    internal sealed partial class FarmFolderTree
    {
        private readonly ushort typeId;
        private readonly Dictionary<ulong, FarmFolder> folders = new Dictionary<ulong, FarmFolder>();
        private uint nextId;

        public FarmFolderTree(string rootName, ushort typeId, params string[] subfolders)
        {
            this.typeId = typeId;
            RootUid = Add(0, rootName);
            foreach (string name in subfolders)
                Add(RootUid, name);
        }

        public ulong RootUid { get; private set; }

        public bool Contains(ulong uid)
        {
            lock (this.folders)
                return this.folders.ContainsKey(uid);
        }

        public string NameOf(ulong uid)
        {
            lock (this.folders)
                return this.folders[uid].Name;
        }

        /// <summary>The folder's DN, or null for a UID that is no folder of this tree.</summary>
        public string PathOf(ulong uid)
        {
            lock (this.folders)
            {
                FarmFolder folder;
                if (!this.folders.TryGetValue(uid, out folder))
                    return null;
                return folder.ParentUid == 0 ? folder.Name : PathOf(folder.ParentUid) + "/" + folder.Name;
            }
        }

        /// <summary>
        /// The UID of the folder a DN names (either separator, a leading one allowed, names
        /// compared without case), or 0.
        /// </summary>
        public ulong Find(string path)
        {
            string[] names = (path ?? String.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            lock (this.folders)
            {
                if (names.Length == 0 || !String.Equals(names[0], this.folders[RootUid].Name, StringComparison.OrdinalIgnoreCase))
                    return 0;
                ulong uid = RootUid;
                for (int i = 1; i < names.Length && uid != 0; i++)
                    uid = ChildNamed(uid, names[i]);
                return uid;
            }
        }

        public ulong ParentOf(ulong uid)
        {
            lock (this.folders)
                return this.folders[uid].ParentUid;
        }

        public ulong[] ChildrenOf(ulong uid)
        {
            lock (this.folders)
                return this.folders.Values.Where(f => f.ParentUid == uid).Select(f => f.Uid).ToArray();
        }

        public IMAResult Create(ulong parentUid, string name, out ulong uid)
        {
            lock (this.folders)
            {
                uid = 0;
                if (!this.folders.ContainsKey(parentUid))
                    return IMAResult.EntryNotFound;
                if (String.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || ChildNamed(parentUid, name) != 0)
                    return IMAResult.InvalidArgument;
                uid = Add(parentUid, name);
                return IMAResult.Success;
            }
        }

        /// <summary>
        /// Moves a folder from its parent to another folder of the tree; not the root, not below
        /// itself, not next to a folder of the same name.
        /// </summary>
        public IMAResult Move(ulong uid, ulong parentUid, ulong targetUid)
        {
            lock (this.folders)
            {
                FarmFolder folder;
                if (!this.folders.TryGetValue(uid, out folder) || !this.folders.ContainsKey(targetUid))
                    return IMAResult.EntryNotFound;
                if (uid == RootUid || folder.ParentUid != parentUid || ChildNamed(targetUid, folder.Name) != 0)
                    return IMAResult.InvalidArgument;
                for (ulong id = targetUid; id != 0; id = this.folders[id].ParentUid)
                {
                    if (id == uid)
                        return IMAResult.InvalidArgument;
                }
                folder.ParentUid = targetUid;
                return IMAResult.Success;
            }
        }

        /// <summary>Deletes an empty folder (no subfolders and, as the caller says, no members) other than the root.</summary>
        public IMAResult Delete(ulong uid, bool hasMembers)
        {
            lock (this.folders)
            {
                if (!this.folders.ContainsKey(uid))
                    return IMAResult.EntryNotFound;
                if (uid == RootUid || hasMembers || this.folders.Values.Any(f => f.ParentUid == uid))
                    return IMAResult.InvalidArgument;
                this.folders.Remove(uid);
                return IMAResult.Success;
            }
        }

        private ulong Add(ulong parentUid, string name)
        {
            ulong uid = new UID(1, this.typeId, ++this.nextId).Value;
            this.folders[uid] = new FarmFolder { Uid = uid, Name = name, ParentUid = parentUid };
            return uid;
        }

        private ulong ChildNamed(ulong parentUid, string name)
        {
            return this.folders.Values.Where(f => f.ParentUid == parentUid && String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Uid).FirstOrDefault();
        }

        private sealed class FarmFolder
        {
            public ulong Uid;
            public string Name;
            public ulong ParentUid;
        }
    }

    /// <summary>The calls of IGroup (Obrotro.IMA.Interop) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Group)]
    internal interface IFarmGroups
    {
        // IMA_EVENT_GET_GROUP_UID
        [EventHandler(21)]
        IMAResult GetUidByName(string path, bool readFromLhc, out ulong uid);

        // IMA_EVENT_GET_PERMISSIONS_FOR_GROUP
        [EventHandler(27)]
        IMAResult GetPermissionsForGroup(ulong uid, out CapPerm[] perms);
    }

    internal sealed class GroupService : SubSystem, IFarmGroups
    {
        private readonly ImaFarm farm;

        public GroupService(ImaFarm farm)
        {
            this.farm = farm;
        }

        private FarmFolderTree AppFolders
        {
            get { return this.farm.Service<CommonApplicationService>(SubSystemId.Application).Folders; }
        }

        private FarmFolderTree ServerFolders
        {
            get { return this.farm.Service<CommonServerService>(SubSystemId.COMSrv).Folders; }
        }

        private WorkerGroupService WorkerGroups
        {
            get { return this.farm.Service<WorkerGroupService>(SubSystemId.WorkerGroup); }
        }

        /// <summary>A folder of any tree, by its DN (the tree is its first name).</summary>
        public IMAResult GetUidByName(string path, bool readFromLhc, out ulong uid)
        {
            uid = AppFolders.Find(path);
            if (uid == 0)
                uid = ServerFolders.Find(path);
            WorkerGroupFolder folder;
            if (uid == 0 && !WorkerGroups.FindFolderByDN(path, out folder).IsError)
                uid = folder.UID;
            return uid == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>
        /// For each task the administrators hold on the folder, the administrators holding it.
        /// </summary>
        public IMAResult GetPermissionsForGroup(ulong uid, out CapPerm[] perms)
        {
            perms = new CapPerm[0];
            WorkerGroupFolder folder;
            if (!AppFolders.Contains(uid) && !ServerFolders.Contains(uid) && WorkerGroups.ReadFolder(uid, out folder).IsError)
                return IMAResult.EntryNotFound;
            ImaAdminEnumInfo[] admins;
            this.farm.Service<AdminToolService>(SubSystemId.AdminTool).EnumerateObrotroAdmins2(false, false, out admins);
            perms = admins
                .SelectMany(a => (a.Folders ?? new ImaFolderTask[0]).Where(f => f.FolderUid == uid)
                    .SelectMany(f => f.TaskArray ?? new uint[0]).Distinct().Select(cap => new { Cap = cap, Admin = a.Uid }))
                .GroupBy(p => p.Cap)
                .Select(g => new CapPerm { CapId = g.Key, AdminUids = g.Select(p => p.Admin).ToArray() })
                .ToArray();
            return IMAResult.Success;
        }
    }
}

// Stand-in for subsystems of the XenApp farm behind the native remote access client. Each class
// serves one SAL interface on the farm side: requests are decoded and replies encoded by the
// product's own server-side marshalling (SubSystem.HandleMessage), and the data lives in memory.
// Served: IRuntime (zones and masters), IAdminTool (farm administrators) and IWorkerGroup
// (worker groups and their folders); FarmServices.Accounts.cs holds more of the last two.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.SubSystems;

namespace Obrotro.Stubs.ImaRaClient
{
    internal sealed partial class RuntimeService : SubSystem, IRuntime
    {
        private readonly ImaFarm farm;

        public RuntimeService(ImaFarm farm)
        {
            this.farm = farm;
        }

        public void GetFarmName(out string farmName)
        {
            farmName = this.farm.FarmName;
        }

        public IMAResult EnumerateAllServersInAllZones(out ImaZoneData[] zones)
        {
            zones = this.farm.Hosts
                .GroupBy(h => h.Zone, StringComparer.OrdinalIgnoreCase)
                .Select(g => new ImaZoneData
                {
                    ZoneName = g.Key,
                    Rankings = g.Select(h => new ImaZoneMemberRanking { ServerName = h.Name, Ranking = h.Ranking }).ToArray(),
                })
                .ToArray();
            return IMAResult.Success;
        }

        public IMAResult AdminToolQueryMaster(string zoneName, out string hostName)
        {
            hostName = this.farm.ZoneMaster(zoneName);
            if (hostName == null)
            {
                hostName = String.Empty;
                return IMAResult.EntryNotFound;
            }
            return IMAResult.Success;
        }
    }

    internal sealed partial class AdminToolService : SubSystem, IAdminTool
    {
        private const ushort AdminTypeId = (ushort)SubSystemId.AdminTool;

        private readonly ImaFarm farm;
        private readonly Dictionary<ulong, ImaAdminEnumInfo> admins = new Dictionary<ulong, ImaAdminEnumInfo>();
        private uint nextId;

        public AdminToolService(ImaFarm farm)
        {
            this.farm = farm;
            // Every farm has the full administrator that created it: the account this process runs as.
            Add(NewAdmin(UserService.ProcessAccountDN, UserService.ProcessDomain + @"\" + Environment.UserName, FullAdmin, new uint[0]), new ImaFolderTask[0]);
            Add(new ImaAdminCreateInfo
            {
                User = new ImaAdminUserInfo
                {
                    UserDN = UserService.AccountDN("OBROTRO", "FarmAdmin"),
                    FriendlyName = "FarmAdmin",
                    Info = new ImaAdminBasicInfo { Enabled = 1, UserType = 1, Privileges = new uint[0] },
                },
                Contact = new ImaAdminContactInfo { EmailAddress = String.Empty, SmsNumber = String.Empty, SmsGateway = String.Empty },
            }, new ImaFolderTask[0]);
            // A custom administrator who may view the farm, and the servers and their sessions.
            Add(NewAdmin(UserService.AccountDN("OBROTRO", "operator"), @"OBROTRO\operator", CustomAdmin, new uint[] { ViewFarm, ViewServers, ViewSessions }),
                new[] { new ImaFolderTask { FolderUid = ServerService.RootFolderUid, TaskArray = new uint[] { ViewServers, ViewSessions } } });
        }

        /// <summary>
        /// The administrator record of the account this process runs as, or null when that
        /// account is no farm administrator.
        /// </summary>
        internal ImaAdminEnumInfo CurrentAdmin()
        {
            lock (this.admins)
            {
                return this.admins.Values.FirstOrDefault(a =>
                    String.Equals(a.User.UserDN, UserService.ProcessAccountDN, StringComparison.OrdinalIgnoreCase));
            }
        }

        public IMAResult GetPermissionsForCurrentUser(out ImaFolderTask[] folders)
        {
            lock (this.admins)
            {
                ImaAdminEnumInfo admin = CurrentAdmin();
                folders = admin == null ? new ImaFolderTask[0] : (admin.Folders ?? new ImaFolderTask[0]);
                return admin == null ? IMAResult.AccessDenied : IMAResult.Success;
            }
        }

        public IMAResult EnumerateObrotroAdmins2(bool enabledAdminOnly, bool readFromPS, out ImaAdminEnumInfo[] users)
        {
            lock (this.admins)
                users = this.admins.Values.Where(a => !enabledAdminOnly || a.User.Info.Enabled != 0).ToArray();
            return IMAResult.Success;
        }

        public IMAResult AddUsers3(ImaAdminCreateInfo[] admins, ImaFolderTask[] folders)
        {
            lock (this.admins)
            {
                foreach (ImaAdminCreateInfo admin in admins)
                {
                    if (admin.User == null || String.IsNullOrEmpty(admin.User.UserDN))
                        return IMAResult.InvalidArgument;
                    if (FindByDN(admin.User.UserDN) != 0)
                        return IMAResult.InvalidArgument;
                }
                foreach (ImaAdminCreateInfo admin in admins)
                    Add(admin, folders);
            }
            return IMAResult.Success;
        }

        public IMAResult GetPrivilege3(ulong uid, out ImaAdminUpdateInfo admin)
        {
            lock (this.admins)
            {
                ImaAdminEnumInfo found;
                if (!this.admins.TryGetValue(uid, out found))
                {
                    admin = new ImaAdminUpdateInfo();
                    return IMAResult.EntryNotFound;
                }
                admin = new ImaAdminUpdateInfo { Info = found.User.Info, Folders = found.Folders, Contact = found.Contact };
                return IMAResult.Success;
            }
        }

        public IMAResult SetPrivilege3(ulong uid, ImaAdminUpdateInfo admin)
        {
            lock (this.admins)
            {
                ImaAdminEnumInfo found;
                if (!this.admins.TryGetValue(uid, out found))
                    return IMAResult.EntryNotFound;
                found.User.Info = admin.Info;
                found.Folders = admin.Folders;
                found.Contact = admin.Contact;
                return IMAResult.Success;
            }
        }

        public IMAResult GetAdminUidByName(string dn, string friendlyName, out ulong uid)
        {
            lock (this.admins)
            {
                uid = String.IsNullOrEmpty(dn)
                    ? this.admins.Where(a => String.Equals(a.Value.User.FriendlyName, friendlyName, StringComparison.OrdinalIgnoreCase)).Select(a => a.Key).FirstOrDefault()
                    : FindByDN(dn);
                return uid == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult GetAdminNameByUid(ulong uid, out string dn, out string friendlyName)
        {
            lock (this.admins)
            {
                ImaAdminEnumInfo found;
                if (!this.admins.TryGetValue(uid, out found))
                {
                    dn = friendlyName = String.Empty;
                    return IMAResult.EntryNotFound;
                }
                dn = found.User.UserDN;
                friendlyName = found.User.FriendlyName ?? String.Empty;
                return IMAResult.Success;
            }
        }

        public IMAResult DeleteUser(ulong[] uids)
        {
            lock (this.admins)
            {
                if (uids.Any(uid => !this.admins.ContainsKey(uid)))
                    return IMAResult.EntryNotFound;
                foreach (ulong uid in uids)
                    this.admins.Remove(uid);
                return IMAResult.Success;
            }
        }

        private ulong FindByDN(string dn)
        {
            return this.admins.Where(a => String.Equals(a.Value.User.UserDN, dn, StringComparison.OrdinalIgnoreCase)).Select(a => a.Key).FirstOrDefault();
        }

        private void Add(ImaAdminCreateInfo admin, ImaFolderTask[] folders)
        {
            ulong uid = new UID(1, AdminTypeId, ++this.nextId).Value;
            this.admins[uid] = new ImaAdminEnumInfo { User = admin.User, Uid = uid, Folders = folders, Contact = admin.Contact };
        }
    }

    internal sealed partial class WorkerGroupService : SubSystem, IWorkerGroup
    {
        private const ushort WorkerGroupTypeId = ImaUtil.ImaObjectWorkerGroup;
        private const ushort FolderTypeId = ImaUtil.ImaObjectWorkerGroupFolder;
        private const string RootFolderName = "WorkerGroups";

        private readonly ImaFarm farm;
        private readonly object sync = new object();
        private readonly Dictionary<ulong, WorkerGroup> groups = new Dictionary<ulong, WorkerGroup>();
        private readonly Dictionary<ulong, WorkerGroupFolder> folders = new Dictionary<ulong, WorkerGroupFolder>();
        private readonly ulong rootId;
        private uint nextId;

        public WorkerGroupService(ImaFarm farm)
        {
            this.farm = farm;
            this.rootId = NewFolder(0, RootFolderName).UID;
            // The farm comes with two worker groups: Accounting, in the Departments folder, on the
            // servers of Zone-A, and Engineering on the servers of Zone-B.
            ulong departments;
            CreateFolder(this.rootId, "Departments", out departments);
            AddGroup("Accounting", "accounting applications", departments, "Zone-A");
            AddGroup("Engineering", "engineering tools", this.rootId, "Zone-B");
        }

        public IMAResult ForceSync()
        {
            return IMAResult.Success;
        }

        public IMAResult CreateWorkerGroup(WorkerGroup workerGroupIn, out WorkerGroup workerGroupOut)
        {
            lock (this.sync)
            {
                workerGroupOut = new WorkerGroup { Data = new WorkerGroupInfo() };
                IMAResult check = Validate(workerGroupIn, 0);
                if (check.IsError)
                    return check;
                WorkerGroup created = new WorkerGroup { UID = new UID(1, WorkerGroupTypeId, ++this.nextId).Value, Data = workerGroupIn.Data };
                if (created.Data.FolderID == 0)
                    created.Data.FolderID = this.rootId;
                this.groups[created.UID] = created;
                AddTo(this.folders[created.Data.FolderID], created.UID);
                workerGroupOut = created;
                return IMAResult.Success;
            }
        }

        public IMAResult UpdateWorkerGroup(WorkerGroup workerGroup)
        {
            lock (this.sync)
            {
                WorkerGroup existing;
                if (!this.groups.TryGetValue(workerGroup.UID, out existing))
                    return IMAResult.EntryNotFound;
                IMAResult check = Validate(workerGroup, workerGroup.UID);
                if (check.IsError)
                    return check;
                if (workerGroup.Data.FolderID == 0)
                    workerGroup.Data.FolderID = existing.Data.FolderID;
                if (workerGroup.Data.FolderID != existing.Data.FolderID)
                {
                    RemoveFrom(this.folders[existing.Data.FolderID], existing.UID);
                    AddTo(this.folders[workerGroup.Data.FolderID], existing.UID);
                }
                existing.Data = workerGroup.Data;
                return IMAResult.Success;
            }
        }

        public IMAResult ReadWorkerGroup(ulong uid, out WorkerGroup workerGroupOut)
        {
            lock (this.sync)
            {
                if (!this.groups.TryGetValue(uid, out workerGroupOut))
                {
                    workerGroupOut = new WorkerGroup { Data = new WorkerGroupInfo() };
                    return IMAResult.EntryNotFound;
                }
                return IMAResult.Success;
            }
        }

        public IMAResult DeleteWorkerGroup(ulong uid)
        {
            lock (this.sync)
            {
                WorkerGroup existing;
                if (!this.groups.TryGetValue(uid, out existing))
                    return IMAResult.EntryNotFound;
                RemoveFrom(this.folders[existing.Data.FolderID], uid);
                this.groups.Remove(uid);
                return IMAResult.Success;
            }
        }

        public IMAResult EnumerateWorkerGroupServers(ulong workerGroupUID, out ulong[] serverUIDs)
        {
            lock (this.sync)
            {
                WorkerGroup existing;
                if (!this.groups.TryGetValue(workerGroupUID, out existing))
                {
                    serverUIDs = new ulong[0];
                    return IMAResult.EntryNotFound;
                }
                serverUIDs = existing.Data.ServerUIDs ?? new ulong[0];
                return IMAResult.Success;
            }
        }

        public IMAResult EnumerateWorkerGroups(out IList<WorkerGroup> workerGroups)
        {
            lock (this.sync)
                workerGroups = this.groups.Values.ToList();
            return IMAResult.Success;
        }

        public IMAResult ReadWorkerGroupView(ulong workerGroupUID, out WorkerGroupView workerGroupView)
        {
            lock (this.sync)
            {
                WorkerGroup existing;
                if (!this.groups.TryGetValue(workerGroupUID, out existing))
                {
                    workerGroupView = new WorkerGroupView { Name = String.Empty, Servers = new WorkerGroupServer[0] };
                    return IMAResult.EntryNotFound;
                }
                List<WorkerGroupServer> servers = new List<WorkerGroupServer>();
                foreach (ulong serverUid in existing.Data.ServerUIDs ?? new ulong[0])
                {
                    FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Uid == serverUid);
                    servers.Add(new WorkerGroupServer { Name = host != null ? host.Name : new UID(serverUid).ToString(), Location = String.Empty, Type = WorkerGroupType.IndividualServer });
                }
                foreach (string sid in existing.Data.ServerGroups ?? new string[0])
                    servers.Add(new WorkerGroupServer { Name = sid, Location = String.Empty, Type = WorkerGroupType.ServerGroup });
                foreach (string ou in existing.Data.OUs ?? new string[0])
                    servers.Add(new WorkerGroupServer { Name = String.Empty, Location = ou, Type = WorkerGroupType.OU });
                workerGroupView = new WorkerGroupView { Name = existing.Data.Name, Servers = servers.ToArray() };
                return IMAResult.Success;
            }
        }

        public IMAResult GetRootFolderID(out ulong folderID)
        {
            folderID = this.rootId;
            return IMAResult.Success;
        }

        public IMAResult CreateFolder(ulong parentFolderID, string name, out ulong folderID)
        {
            lock (this.sync)
            {
                folderID = 0;
                WorkerGroupFolder parent;
                if (!this.folders.TryGetValue(parentFolderID, out parent))
                    return IMAResult.EntryNotFound;
                if (String.IsNullOrEmpty(name) || ChildNamed(parent, name) != null)
                    return IMAResult.InvalidArgument;
                WorkerGroupFolder folder = NewFolder(parentFolderID, name);
                parent.SubFolderUIDs = parent.SubFolderUIDs.Concat(new[] { folder.UID }).ToArray();
                folderID = folder.UID;
                return IMAResult.Success;
            }
        }

        public IMAResult RenameFolder(ulong folderID, string name)
        {
            lock (this.sync)
            {
                WorkerGroupFolder folder;
                if (!this.folders.TryGetValue(folderID, out folder))
                    return IMAResult.EntryNotFound;
                if (folderID == this.rootId || String.IsNullOrEmpty(name) || ChildNamed(this.folders[folder.ParentFolderID], name) != null)
                    return IMAResult.InvalidArgument;
                folder.Name = name;
                return IMAResult.Success;
            }
        }

        public IMAResult MoveFolder(ulong folderID, ulong oldParentID, ulong newParentID)
        {
            lock (this.sync)
            {
                WorkerGroupFolder folder, newParent;
                if (!this.folders.TryGetValue(folderID, out folder) || !this.folders.TryGetValue(newParentID, out newParent))
                    return IMAResult.EntryNotFound;
                if (folder.ParentFolderID != oldParentID || folderID == this.rootId)
                    return IMAResult.InvalidArgument;
                // A folder cannot move below itself.
                for (ulong id = newParentID; id != 0; id = this.folders[id].ParentFolderID)
                {
                    if (id == folderID)
                        return IMAResult.InvalidArgument;
                }
                if (ChildNamed(newParent, folder.Name) != null)
                    return IMAResult.InvalidArgument;
                WorkerGroupFolder oldParent = this.folders[oldParentID];
                oldParent.SubFolderUIDs = oldParent.SubFolderUIDs.Where(id => id != folderID).ToArray();
                newParent.SubFolderUIDs = newParent.SubFolderUIDs.Concat(new[] { folderID }).ToArray();
                folder.ParentFolderID = newParentID;
                return IMAResult.Success;
            }
        }

        public IMAResult DeleteFolder(ulong folderID)
        {
            lock (this.sync)
            {
                WorkerGroupFolder folder;
                if (!this.folders.TryGetValue(folderID, out folder))
                    return IMAResult.EntryNotFound;
                if (folderID == this.rootId || folder.SubFolderUIDs.Length > 0 || folder.WorkerGroupUIDs.Length > 0)
                    return IMAResult.InvalidArgument;
                WorkerGroupFolder parent = this.folders[folder.ParentFolderID];
                parent.SubFolderUIDs = parent.SubFolderUIDs.Where(id => id != folderID).ToArray();
                this.folders.Remove(folderID);
                return IMAResult.Success;
            }
        }

        public IMAResult ReadFolderContent(ulong folderID, out IList<WorkerGroup> workerGroups)
        {
            lock (this.sync)
            {
                WorkerGroupFolder folder;
                if (!this.folders.TryGetValue(folderID, out folder))
                {
                    workerGroups = new List<WorkerGroup>();
                    return IMAResult.EntryNotFound;
                }
                workerGroups = folder.WorkerGroupUIDs.Select(id => this.groups[id]).ToList();
                return IMAResult.Success;
            }
        }

        public IMAResult ReadFolder(ulong folderID, out WorkerGroupFolder folder)
        {
            lock (this.sync)
            {
                if (!this.folders.TryGetValue(folderID, out folder))
                {
                    folder = new WorkerGroupFolder { Name = String.Empty, SubFolderUIDs = new ulong[0], WorkerGroupUIDs = new ulong[0] };
                    return IMAResult.EntryNotFound;
                }
                folder = NamedByDN(folder);
                return IMAResult.Success;
            }
        }

        public IMAResult EnumerateFolders(out IList<WorkerGroupFolder> folders)
        {
            lock (this.sync)
                folders = this.folders.Values.ToList();
            return IMAResult.Success;
        }

        /// <summary>
        /// A folder DN is the path of folder names from the root, e.g. "WorkerGroups/Sales/East".
        /// </summary>
        public IMAResult FindFolderByDN(string folderDN, out WorkerGroupFolder folder)
        {
            lock (this.sync)
            {
                folder = new WorkerGroupFolder { Name = String.Empty, SubFolderUIDs = new ulong[0], WorkerGroupUIDs = new ulong[0] };
                string[] names = (folderDN ?? String.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (names.Length == 0 || !String.Equals(names[0], RootFolderName, StringComparison.OrdinalIgnoreCase))
                    return IMAResult.EntryNotFound;
                WorkerGroupFolder current = this.folders[this.rootId];
                for (int i = 1; i < names.Length && current != null; i++)
                    current = ChildNamed(current, names[i]);
                if (current == null)
                    return IMAResult.EntryNotFound;
                folder = current;
                return IMAResult.Success;
            }
        }

        public IMAResult FindWorkerGroupByName(string name, out ulong workerGroupID)
        {
            lock (this.sync)
            {
                workerGroupID = this.groups.Values.Where(g => String.Equals(g.Data.Name, name, StringComparison.OrdinalIgnoreCase)).Select(g => g.UID).FirstOrDefault();
                return workerGroupID == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult EnumerateWorkerGroupsByServer(ulong commonServerUID, bool searchADObjects, out IList<WorkerGroup> workerGroups)
        {
            lock (this.sync)
                workerGroups = this.groups.Values.Where(g => (g.Data.ServerUIDs ?? new ulong[0]).Contains(commonServerUID)).ToList();
            return IMAResult.Success;
        }

        private IMAResult Validate(WorkerGroup workerGroup, ulong self)
        {
            if (workerGroup == null || workerGroup.Data == null || String.IsNullOrEmpty(workerGroup.Data.Name))
                return IMAResult.InvalidArgument;
            if (this.groups.Values.Any(g => g.UID != self && String.Equals(g.Data.Name, workerGroup.Data.Name, StringComparison.OrdinalIgnoreCase)))
                return IMAResult.InvalidArgument;
            if (workerGroup.Data.FolderID != 0 && !this.folders.ContainsKey(workerGroup.Data.FolderID))
                return IMAResult.EntryNotFound;
            return IMAResult.Success;
        }

        private WorkerGroupFolder NewFolder(ulong parentId, string name)
        {
            WorkerGroupFolder folder = new WorkerGroupFolder
            {
                UID = new UID(1, FolderTypeId, ++this.nextId).Value,
                Name = name,
                ParentFolderID = parentId,
                SubFolderUIDs = new ulong[0],
                WorkerGroupUIDs = new ulong[0],
            };
            this.folders[folder.UID] = folder;
            return folder;
        }

        private WorkerGroupFolder ChildNamed(WorkerGroupFolder parent, string name)
        {
            return parent.SubFolderUIDs.Select(id => this.folders[id]).FirstOrDefault(f => String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static void AddTo(WorkerGroupFolder folder, ulong groupId)
        {
            folder.WorkerGroupUIDs = folder.WorkerGroupUIDs.Concat(new[] { groupId }).ToArray();
        }

        private static void RemoveFrom(WorkerGroupFolder folder, ulong groupId)
        {
            folder.WorkerGroupUIDs = folder.WorkerGroupUIDs.Where(id => id != groupId).ToArray();
        }
    }
}

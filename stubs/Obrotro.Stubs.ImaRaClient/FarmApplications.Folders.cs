// Stand-in for the application folders of the XenApp farm: the folder calls of the common
// application subsystem (IComApp) on the farm's application folder tree, whose root is the one
// application folder the farm always had. An application lives in the folder its details name.
using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmCommonApplications
    {
        [EventHandler(0x0214, Routing = EventRouting.Best)]
        IMAResult GetFolderId(string name, out ulong folderUid);

        [EventHandler(0x020c, Routing = EventRouting.Best)]
        IMAResult EnumerateFolder(ulong folderUid, bool subfoldersOnly, out ulong[] subfolderUids);

        [EventHandler(0x0202, Routing = EventRouting.Best)]
        IMAResult CreateFolder(ulong parentUid, string folderName, out ulong folderUid);

        [EventHandler(0x0206, Routing = EventRouting.Best)]
        IMAResult MoveFolder(ulong folderUid, ulong parentUid, ulong targetUid);

        [EventHandler(0x020a, Routing = EventRouting.Best)]
        IMAResult DeleteFolder(ulong folderUid);

        [EventHandler(0x0210, Routing = EventRouting.Best)]
        IMAResult GetFolderParent(ulong folderUid, out ulong parentUid);
    }

    internal sealed partial class FarmApplications
    {
        private readonly FarmFolderTree folders = new FarmFolderTree(RootFolderName, ImaUtil.ImaObjectCommonAppFolder, "Accessories", "Finance");

        public FarmFolderTree Folders
        {
            get { return this.folders; }
        }
    }

    internal sealed partial class CommonApplicationService
    {
        internal FarmFolderTree Folders
        {
            get { return this.applications.Folders; }
        }

        public IMAResult GetFolderId(string name, out ulong folderUid)
        {
            folderUid = Folders.Find(name);
            return folderUid == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>The subfolders of a folder and, unless only those are asked for, its applications.</summary>
        public IMAResult EnumerateFolder(ulong folderUid, bool subfoldersOnly, out ulong[] subfolderUids)
        {
            subfolderUids = new ulong[0];
            if (!Folders.Contains(folderUid))
                return IMAResult.EntryNotFound;
            subfolderUids = Folders.ChildrenOf(folderUid);
            if (!subfoldersOnly)
            {
                lock (this.applications.Sync)
                    subfolderUids = subfolderUids.Concat(this.applications.All.Where(a => a.Details.App5.CommonAppFolder == folderUid).Select(a => a.CommonUid)).ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult CreateFolder(ulong parentUid, string folderName, out ulong folderUid)
        {
            return Folders.Create(parentUid, folderName, out folderUid);
        }

        public IMAResult MoveFolder(ulong folderUid, ulong parentUid, ulong targetUid)
        {
            return Folders.Move(folderUid, parentUid, targetUid);
        }

        /// <summary>Only a folder that holds no applications and no folders can go.</summary>
        public IMAResult DeleteFolder(ulong folderUid)
        {
            lock (this.applications.Sync)
                return Folders.Delete(folderUid, this.applications.All.Any(a => a.Details.App5.CommonAppFolder == folderUid));
        }

        public IMAResult GetFolderParent(ulong folderUid, out ulong parentUid)
        {
            parentUid = Folders.Contains(folderUid) ? Folders.ParentOf(folderUid) : 0;
            return Folders.Contains(folderUid) ? IMAResult.Success : IMAResult.EntryNotFound;
        }
    }
}

// Stand-in for renaming a folder of the XenApp farm's application and server folder trees (see
// FarmFolders.cs) and for moving an application to another application folder: the folder calls
// of the common application (IComApp) and common server (IComSrv) subsystems that the folder rename
// and application move jobs make. Declared as 041's interfaces declare them.
using System;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmCommonApplications
    {
        [EventHandler(0x0204, Routing = EventRouting.Best)]
        IMAResult RenameFolder(ulong folderUid, string newFolderName);

        [EventHandler(0x0208, Routing = EventRouting.Best)]
        IMAResult MoveApplication(ulong appUid, ulong parentUid, ulong targetUid);
    }

    internal partial interface IFarmCommonServers
    {
        [EventHandler(0x0007, Routing = EventRouting.Best)]
        IMAResult RenameFolder(ulong folderUid, string newFolderName);
    }

    internal sealed partial class FarmFolderTree
    {
        /// <summary>Renames a folder other than the root; its new name is not taken by a folder next to it.</summary>
        public IMAResult Rename(ulong uid, string name)
        {
            lock (this.folders)
            {
                FarmFolder folder;
                if (!this.folders.TryGetValue(uid, out folder))
                    return IMAResult.EntryNotFound;
                ulong named = String.IsNullOrEmpty(name) ? 0 : ChildNamed(folder.ParentUid, name);
                if (uid == RootUid || String.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || (named != 0 && named != uid))
                    return IMAResult.InvalidArgument;
                folder.Name = name;
                return IMAResult.Success;
            }
        }
    }

    internal sealed partial class CommonApplicationService
    {
        public IMAResult RenameFolder(ulong folderUid, string newFolderName)
        {
            return Folders.Rename(folderUid, newFolderName);
        }

        /// <summary>Moves an application from the folder it is in to another application folder.</summary>
        public IMAResult MoveApplication(ulong appUid, ulong parentUid, ulong targetUid)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication app = this.applications.ByUid(appUid);
                if (app == null || !Folders.Contains(targetUid))
                    return IMAResult.EntryNotFound;
                if (app.Details.App5.CommonAppFolder != parentUid)
                    return IMAResult.InvalidArgument;
                app.Details.App5.CommonAppFolder = targetUid;
                return IMAResult.Success;
            }
        }
    }

    internal sealed partial class CommonServerService
    {
        public IMAResult RenameFolder(ulong folderUid, string newFolderName)
        {
            return Folders.Rename(folderUid, newFolderName);
        }
    }
}

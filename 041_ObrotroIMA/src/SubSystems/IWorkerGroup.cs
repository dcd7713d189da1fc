/*
 * Declares the worker-group subsystem contract: operations on worker groups, on their folders and
 * on lookups by name or server. Every method is tagged with its own event code and Best routing,
 * returns an IMAResult status and hands back any data through out parameters. The enum at the end
 * names three kinds of worker group.
 */
using System.Collections.Generic;
using Obrotro.IMA.SubSystems;

namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Reboot)]
    public interface IWorkerGroup 
    {
        /// <summary>
        /// The event codes are odd numbers from 0x701 through 0x725, and no two methods share one.
        /// </summary>
        [EventHandler(0x701, Routing = EventRouting.Best)]
        IMAResult ForceSync();

        /// <summary>
        /// The group is passed in and the resulting group comes back as a separate out value, so
        /// the caller gets whatever the implementation produces rather than its own object.
        /// </summary>
        [EventHandler(0x703, Routing = EventRouting.Best)]
        IMAResult CreateWorkerGroup(WorkerGroup workerGroupIn, out WorkerGroup workerGroupOut);
        [EventHandler(0x705, Routing = EventRouting.Best)]
        IMAResult UpdateWorkerGroup(WorkerGroup workerGroup);
        [EventHandler(0x707, Routing = EventRouting.Best)]
        IMAResult ReadWorkerGroup(ulong uid, out WorkerGroup workerGroupOut);
        [EventHandler(0x709, Routing = EventRouting.Best)]
        IMAResult DeleteWorkerGroup(ulong uid);
        [EventHandler(0x70B, Routing = EventRouting.Best)]
        IMAResult EnumerateWorkerGroupServers(ulong workerGroupUID, out ulong[] serverUIDs);
        [EventHandler(0x70D, Routing = EventRouting.Best)]
        IMAResult EnumerateWorkerGroups(out IList<WorkerGroup> workerGroups);
        [EventHandler(0x70F, Routing = EventRouting.Best)]
        IMAResult ReadWorkerGroupView(ulong workerGroupUID, out WorkerGroupView workerGroupView);

        [EventHandler(0x711, Routing = EventRouting.Best)]
        IMAResult GetRootFolderID(out ulong folderID);
        [EventHandler(0x713, Routing = EventRouting.Best)]
        IMAResult CreateFolder(ulong parentFolderID, string name, out ulong folderID);
        [EventHandler(0x715, Routing = EventRouting.Best)]
        IMAResult RenameFolder(ulong folderID, string name);
        [EventHandler(0x717, Routing = EventRouting.Best)]
        IMAResult MoveFolder(ulong folderID, ulong oldParentID, ulong newParentID);
        /// <summary>
        /// Both the old and the new parent id are passed, not just the destination.
        /// </summary>
        [EventHandler(0x719, Routing = EventRouting.Best)]
        IMAResult DeleteFolder(ulong folderID);
        [EventHandler(0x71F, Routing = EventRouting.Best)]
        IMAResult ReadFolderContent(ulong folderID, out IList<WorkerGroup> workerGroups);
        /// <summary>
        /// The codes 0x71F, 0x71D and 0x71B are declared in reverse order, so code order does not
        /// follow member order here.
        /// </summary>
        [EventHandler(0x71D, Routing = EventRouting.Best)]
        IMAResult ReadFolder(ulong folderID, out WorkerGroupFolder folder);
        [EventHandler(0x71B, Routing = EventRouting.Best)]
        IMAResult EnumerateFolders(out IList<WorkerGroupFolder> folders);
        [EventHandler(0x721, Routing = EventRouting.Best)]
        IMAResult FindFolderByDN(string folderDN, out WorkerGroupFolder folder);

        [EventHandler(0x723, Routing = EventRouting.Best)]
        IMAResult FindWorkerGroupByName(string name, out ulong workerGroupID);
        [EventHandler(0x725, Routing = EventRouting.Best)]
        IMAResult EnumerateWorkerGroupsByServer(ulong commonServerUID, bool searchADObjects, out IList<WorkerGroup> workerGroups);
    }

    public enum WorkerGroupType
    {
        /// <summary>
        /// Values start at 1, so default(WorkerGroupType), which is 0, matches no named member.
        /// </summary>
        IndividualServer = 1,
        ServerGroup = 2,
        OU = 3,
    }
}

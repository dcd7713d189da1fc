/*
 * Reads Group subsystem data using Best routing and decimal codes: ReadGroup2 returns group data
 * and GetPermissionsForGroup CapPerm entries, both keyed by the UID GetUidByName yields.
 */
namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Group)]
    public interface IGroup
    {
        [EventHandler(22, Routing = EventRouting.Best)]
        IMAResult ReadGroup2(ulong uid, bool readFromLhc, out ImaGroupData group);

        ///<summary>
        /// Retrieve a Group's UID based on its path.
        ///</summary>
        [EventHandler(21, Routing = EventRouting.Best)]
        IMAResult GetUidByName(string path, bool readFromLhc, out ulong uid);

        [EventHandler(27, Routing = EventRouting.Best)]
        IMAResult GetPermissionsForGroup(ulong uid, out CapPerm[] perms);
    }
}

/*
 * Declares the GROUP subsystem calls, each bound to an ImaEvents id: read a group by uid, resolve
 * a group path to its uid, and list the CapPerm entries of a group uid.
 */
using System;
using Obrotro.IMA;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// GROUP IMA1.0 interface
    /// </summary>
    [SubSystemInterface(SubSystemId.Group)]
    public interface IGroup
    {
        #region Events

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_READ_GROUP2)]
        IMAResult ReadGroup2(UInt64 uid, Boolean readFromLhc, out ImaGroupData group);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_GET_GROUP_UID)]
        IMAResult GetUidByName(String path, Boolean readFromLhc, out UInt64 uid);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_GET_PERMISSIONS_FOR_GROUP)]
        IMAResult GetPermissionsForGroup(UInt64 uid, out CapPerm[] perms);

        #endregion
    }
}

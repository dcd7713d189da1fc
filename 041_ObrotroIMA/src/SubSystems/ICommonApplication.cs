/*
 * Declares a two-method subset of the application subsystem, with the same event ids, routing and
 * signatures as the matching ICommApp methods.
 */
using System;

namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Application)]
    public interface ICommonApplication
    {
        [EventHandler((ushort)512, Routing = EventRouting.Best)]
        IMAResult GetRootFolderID(out UInt64 rootFolderUid);
        [EventHandler((ushort)782, Routing = EventRouting.Best)]
        IMAResult BrowserNameToApplicationID(String browserName, out UInt64 commmonAppUID);
    }
}

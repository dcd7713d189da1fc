/*
 * Declares content subsystem operations that delete, write and read application records, each
 * bound to an event code and routed Best.
 */
namespace Obrotro.IMA.SubSystems
{
    using Obrotro.IMA;
    using System;
    using System.Runtime.CompilerServices;

    [SubSystemInterface(SubSystemId.Content)]
    public interface IContent
    {
        [EventHandler(3, Routing=EventRouting.Best)]
        IMAResult DeleteApplication(ulong appUid);
        /// <summary>
        /// Versions 3 and 4 use separate codes and record types: 30 and 0x1d for
        /// ImaContentDataObject3, 0x20 and 0x21 for ImaContentDataObject4. Each write hands back a
        /// uid and a browser name through out parameters.
        /// </summary>
        [EventHandler(30, Routing=EventRouting.Best)]
        IMAResult WriteApplication3(ulong id, bool validateLogOn, ImaContentDataObject3 app, out ulong appUid, out string browserName);
        [EventHandler(0x1d, Routing=EventRouting.Best)]
        IMAResult ReadApplication3(ulong appUid, out ImaContentDataObject3 app);
        [EventHandler(0x20, Routing=EventRouting.Best)]
        IMAResult WriteApplication4(ulong id, bool validateLogOn, ImaContentDataObject4 app, out ulong appUid, out string browserName);
        [EventHandler(0x21, Routing=EventRouting.Best)]
        IMAResult ReadApplication4(ulong appUid, out ImaContentDataObject4 app);
    }
}

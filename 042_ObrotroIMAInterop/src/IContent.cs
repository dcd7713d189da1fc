using System;
using Obrotro.IMA;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// CONTENT IMA2.0 interface
    /// </summary>
    [SubSystemInterface(SubSystemId.Content)]
    public interface IContent
    {
        #region Events

        /// <summary>
        /// This shares its event id with IMFApp.DeleteApplication, so changing one affects both.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_DELETE_APPLICATION)]
        IMAResult DeleteApplication(UInt64 appUid);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_WRITE_APPLICATION3)]
        IMAResult WriteApplication3(UInt64 id, Boolean validateLogOn, ImaContentDataObject3 app, out UInt64 appUid, out String browserName);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_READ_APPLICATION3)]
        IMAResult ReadApplication3(UInt64 appUid, out ImaContentDataObject3 app);


        // The FMA4's ContentObject data struct don't have an AppUid, nor an ApplicationType by themselves.
        // Thus, the Write functions take an additional AppUid parameter.
        // If the AppUid parameter is 0 then the call will create a new app, otherwise the named application
        // will be updated (and obviously must exist).  The ApplicationType is inherently defined by the
        // ContentObject type and sent automatically by the client.
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_WRITE_APPLICATION4)]
        IMAResult WriteApplication4(UInt64 id, Boolean validateLogOn, ImaContentDataObject4 app, out UInt64 appUid, out String browserName);

        /// <summary>
        /// The returned object carries no AppUid, so keep the appUid passed in if the app is to be
        /// written back.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_READ_APPLICATION4)]
        IMAResult ReadApplication4(UInt64 appUid, out ImaContentDataObject4 app);
        #endregion
    }
}

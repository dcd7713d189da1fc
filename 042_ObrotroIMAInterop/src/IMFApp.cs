/*
 * Declares the MFAPP subsystem calls for reading, writing, deleting and listing applications and
 * producing ICA file data for one. Reads and writes pair by detail shape: MFAppDetailsV5 goes with
 * ReadApplicationV5, EnumAppsWithDetailsV2 and WriteApplicationV5 and V6, while MFAppDetailsV6
 * goes with ReadApplicationV7, EnumAppsWithDetailsV3 and WriteApplicationV7. Every write returns
 * the resulting appUid and browserName.
 */
using System;
using Obrotro.IMA;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// MFAPP IMA1.0 interface
    /// </summary>
    [SubSystemInterface(SubSystemId.MFApp)]
    public interface IMFApp
    {
        #region Events

        // FMA4 merged the V3 and V4 databases so there is no more V4 or V4AndUid.
        // There are new Get/Set calls to support the merged database
        
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_READ_APPLICATION_V5)]
        IMAResult ReadApplicationV5(UInt64 appUid, Boolean readLhc, out MFAppDetailsV5 app);

        /// <summary>
        /// Finds an application by its browser name instead of its uid.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_READ_APPLICATION_BY_BROWSER_NAME_V5)]
        IMAResult ReadApplicationByBrowserNameV5(String browserName, Boolean readLhc, out MFAppDetailsV5 app);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_DELETE_APPLICATION)]
        IMAResult DeleteApplication(UInt64 appUid);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_WRITE_APPLICATION_V5)]
        IMAResult WriteApplicationV5(UInt64 id, Boolean validateLogOn, MFAppDetailsV5 app, out UInt64 appUid, 
                                                    out String browserName);

        /// <summary>
        /// Adds appProtocol and notify to the V5 write but keeps the MFAppDetailsV5 shape;
        /// WriteApplicationV7 keeps those arguments and moves to MFAppDetailsV6.
        /// </summary>
        [EventHandler((UInt16)ImaEvents.IMA_EVENT_WRITE_APPLICATION_V6)]
        IMAResult WriteApplicationV6(UInt64 id, Boolean validateLogOn, String appProtocol, Boolean notify, MFAppDetailsV5 app, out UInt64 appUid,
                                                    out String browserName);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_WRITE_APPLICATION_V7)]
        IMAResult WriteApplicationV7(UInt64 id, Boolean validateLogOn, String appProtocol, Boolean notify, MFAppDetailsV6 app, 
                                        out UInt64 appUid, out String browserName);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_ENUM_APPS_WITH_DETAILS_V2)]
        IMAResult EnumAppsWithDetailsV2(Boolean readLhc, UInt64 serverUid, out MFAppDetailsV5AndUid[] apps);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_ENUM_APPS_WITH_DETAILS_V3)]
        IMAResult EnumAppsWithDetailsV3(Boolean readLhc, UInt64 serverUid, out MFAppDetailsV6AndUid[] apps);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_READ_APPLICATION_V7)]
        IMAResult ReadApplicationV7(UInt64 appUid, Boolean readLhc, out MFAppDetailsV6 app);

        [EventHandler((UInt16)ImaEvents.IMA_EVENT_CREATE_ICAFILE)]
        IMAResult CreateIcaFile(UInt64 appUid, MFAppIcaFile config, out String[] data);
        
        #endregion
   }
}

/*
 * Declares the application subsystem's read, write, delete, enumerate and ICA-file operations,
 * each bound to an event code and routed Best. Several methods take readLhc beside their key.
 * Results come back as an IMAResult with data in out parameters.
 */
namespace Obrotro.IMA.SubSystems
{
    using Obrotro.IMA;
    using System;
    using System.Runtime.CompilerServices;

    [SubSystemInterface(SubSystemId.MFApp)]
    public interface IMFApp
    {
        [EventHandler(0x3e, Routing=EventRouting.Best)]
        IMAResult ReadApplicationV5(ulong appUid, bool readLhc, out MFAppDetailsV5 app);
        [EventHandler(0x40, Routing=EventRouting.Best)]
        IMAResult ReadApplicationByBrowserNameV5(string browserName, bool readLhc, out MFAppDetailsV5 app);
        /// <summary>
        /// Uses code 3, the same as IContent.DeleteApplication, but on a separate subsystem
        /// interface.
        /// </summary>
        [EventHandler(3, Routing=EventRouting.Best)]
        IMAResult DeleteApplication(ulong appUid);
        [EventHandler(0x3f, Routing=EventRouting.Best)]
        IMAResult WriteApplicationV5(ulong id, bool validateLogOn, MFAppDetailsV5 app, out ulong appUid, out string browserName);
        /// <summary>
        /// WriteApplicationV6 still takes MFAppDetailsV5, while WriteApplicationV7,
        /// ReadApplicationV7 and EnumAppsWithDetailsV3 use MFAppDetailsV6. So the method's version
        /// number does not match the record's version number.
        /// </summary>
        [EventHandler(0x13e, Routing=EventRouting.Best)]
        IMAResult WriteApplicationV6(ulong id, bool validateLogOn, string appProtocol, bool notify, MFAppDetailsV5 app, out ulong appUid, out string browserName);
        [EventHandler(0x48, Routing=EventRouting.Best)]
        IMAResult WriteApplicationV7(ulong id, bool validateLogOn, string appProtocol, bool notify, MFAppDetailsV6 app, out ulong appUid, out string browserName);
        [EventHandler(0x42, Routing=EventRouting.Best)]
        IMAResult EnumAppsWithDetailsV2(bool readLhc, ulong serverUid, out MFAppDetailsV5AndUid[] apps);
        [EventHandler(0x4a, Routing=EventRouting.Best)]
        IMAResult EnumAppsWithDetailsV3(bool readLhc, ulong serverUid, out MFAppDetailsV6AndUid[] apps);
        [EventHandler(0x49, Routing=EventRouting.Best)]
        IMAResult ReadApplicationV7(ulong appUid, bool readLhc, out MFAppDetailsV6 app);
        /// <summary>
        /// Returns ICA file content as an array of strings for the given application uid and
        /// MFAppIcaFile settings.
        /// </summary>
        [EventHandler(6, Routing=EventRouting.Best)]
        IMAResult CreateIcaFile(ulong appUid, MFAppIcaFile config, out string[] data);
    }
}

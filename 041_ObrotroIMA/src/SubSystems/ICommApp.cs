/*
 * Declares the application subsystem's remote operations. Each method is bound by an EventHandler
 * attribute to a numeric event id and a routing mode, returns an IMAResult status, and hands data
 * back through out or ref parameters. The operations cover folders, publishing and unpublishing,
 * id and browser-name lookups, and protocol strings.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.IMA.SubSystems
{
    [SubSystemInterface(SubSystemId.Application)]
    public interface ICommApp
    {
        // Application Server OPERATIONS
        //////////////////////////////////
        [EventHandler((ushort)532, Routing = EventRouting.Best)]
        IMAResult GetFolderID(String appFolderDN, out UInt64 appFolderID);
        /// <summary>
        /// pndata is passed by ref, so the handler can replace the caller's details object; the
        /// generated id and browser name come back through their own out parameters.
        /// </summary>
        [EventHandler((ushort)834, Routing = EventRouting.Best)]
        IMAResult PublishApplication(UInt64 commonAppID, UInt64 appFolderID, ref ImaCommonAppDetails pndata, out UInt64 generatedCommonAppID, out String generatedBrowserName);
        [EventHandler((ushort)848, Routing = EventRouting.Best)]
        IMAResult GetCommonAppIDByAppID(UInt64 applicationID, Boolean readFromLHC, out UInt64 commonAppID);
        [EventHandler((ushort)772, Routing = EventRouting.Best)]
        IMAResult UnPublishApplication(UInt64 applicationID);
        [EventHandler((ushort)849, Routing = EventRouting.Best)]
        IMAResult PN_GetApplicationDetails(String BrowserName, out ImaCommonAppDetails pnData);
        [EventHandler((ushort)846, Routing = EventRouting.Best)]
        IMAResult EnumAllApplications(Boolean readFromLHC, out List<ImaCommonAppDetails> commAppDetailsList);

        /// <summary>
        /// Shares event id 846 with EnumAllApplications, but is routed explicitly to destHost and
        /// marked to run on the resolution thread pool.
        /// </summary>
        [EventHandler((ushort)846, Routing = EventRouting.Explicit)]
        [ThreadPool(ThreadPoolType.ResolutionThreadPool)]
        IMAResult TestResolutionThreadPool(HostId destHost, Boolean readFromLHC, out IList<ImaCommonAppDetails> commAppDeatilsList);

        /// <summary>
        /// Differs from the method above only in its ThreadPool attribute.
        /// </summary>
        [EventHandler((ushort)846, Routing = EventRouting.Explicit)]
        [ThreadPool(ThreadPoolType.IMAThreadPool)]
        IMAResult TestIMAThreadPool(HostId destHost, Boolean readFromLHC, out IList<ImaCommonAppDetails> commAppDeatilsList);

        /// <summary>
        /// Unlike PublishApplication, pndata is passed by value here and only a browser name comes
        /// back.
        /// </summary>
        [EventHandler((ushort)836, Routing = EventRouting.Best)]
        IMAResult UpdatePublishedApplications(UInt64 commonAppID, UInt32 updateFlags, UInt64 newappFolderID, ImaCommonAppDetails pndata, out string pGeneratedBrowserName);
        /// <summary>
        /// ICommonApplication declares these two methods again with the same event ids, routing and
        /// subsystem id.
        /// </summary>
        [EventHandler((ushort)512, Routing = EventRouting.Best)]
        IMAResult GetRootFolderID(out UInt64 rootFolderUid);
        [EventHandler((ushort)782, Routing = EventRouting.Best)]
        IMAResult BrowserNameToApplicationID(String browserName, out UInt64 commmonAppUID);
        /// <summary>
        /// Protocol strings are set and read either by common application id or by browser name,
        /// and only the getters take readFromLHC.
        /// </summary>
        [EventHandler((ushort)838, Routing = EventRouting.Best)]
        IMAResult SetObrotroAppProtocols(UInt64 commonAppUID, String obrotroAppProtocols);
        [EventHandler((ushort)840, Routing = EventRouting.Best)]
        IMAResult GetObrotroAppProtocols(UInt64 commonAppUID, bool readFromLHC, out String obrotroAppProtocols);
        [EventHandler((ushort)842, Routing = EventRouting.Best)]
        IMAResult SetObrotroAppProtocolsByBrowserName(String browserName, String obrotroAppProtocols);
        [EventHandler((ushort)844, Routing = EventRouting.Best)]
        IMAResult GetObrotroAppProtocolsByBrowserName(String browserName, bool readFromLHC, out String obrotroAppProtocols);
    }
}

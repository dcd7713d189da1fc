// Stand-in for the streamed application subsystem (IRadeApp) of the XenApp farm behind the native
// remote access client: the streamed applications, kept with the farm's published applications
// (FarmApplications.cs) so that the common application subsystem lists them, with the streamed
// part (profile, program, offline and caching settings) of each, and the accounts (DNs) allowed
// to run streamed applications offline, a farm setting that Get/Set-XAFarmConfiguration read and
// write. An application that also runs installed is written by the installed application
// subsystem and gets its streamed part here, under a uid of its own. Only the calls that the jobs
// make are served, declared as the product's IRadeApp (044) declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.Streaming.Profiles;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IRadeApp (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.RADEApp)]
    internal partial interface IFarmStreamedApplications
    {
        [EventHandler(19, Routing = EventRouting.Best)]
        IMAResult EnumerateOfflineUsers(out string[] dns);

        [EventHandler(21, Routing = EventRouting.Best)]
        IMAResult SetOfflineUsers(string[] dns);

        [EventHandler(28, Routing = EventRouting.Best)]
        IMAResult WriteApplicationV1(ImaCommonAppDetailsV1 comApp, RadeApplication radeApp, ulong appUid, bool notify, out ulong uid, out string browserName);

        [EventHandler(26, Routing = EventRouting.Best)]
        IMAResult ReadApplicationV1(ulong uid, bool readFromLhc, out RadeApplication radeApp, out ImaCommonAppDetailsV1 comApp);

        [EventHandler(7, Routing = EventRouting.Best)]
        IMAResult DeleteApplication(ulong appUid);

        [EventHandler(6, Routing = EventRouting.Best)]
        IMAResult WriteRadeOnlyApplicationDetails(ulong appUid, string appProtocol, bool notify, RadeApplication radeApp, out ulong uid, out string browserName);

        [EventHandler(3, Routing = EventRouting.Best)]
        IMAResult ReadRadeOnlyApplicationByBrowserName(string browserName, bool readFromLhc, out RadeApplication radeApp);

        [EventHandler(2, Routing = EventRouting.Best)]
        IMAResult ReadRadeOnlyApplication(ulong uid, bool readFromLhc, out RadeApplication radeApp);

        [EventHandler(14, Routing = EventRouting.Best)]
        IMAResult GetUidByBrowserName(string browserName, out ulong uid);

        [EventHandler(8, Routing = EventRouting.Best)]
        IMAResult DeleteRadeOnlyApplication(ulong appUid);
    }

    internal sealed partial class FarmApplications
    {
        /// <summary>
        /// The streamed parts, by uid: a streamed application's own, or one of their own for the
        /// applications that also run installed (their installed part can go first).
        /// </summary>
        private readonly Dictionary<ulong, RadeApplication> streamed = new Dictionary<ulong, RadeApplication>();

        /// <summary>The uid of the streamed part with the browser name, or 0.</summary>
        public ulong StreamedUidByBrowserName(string browserName)
        {
            return this.streamed.FirstOrDefault(s => String.Equals(s.Value.BrowserName, browserName, StringComparison.OrdinalIgnoreCase)).Key;
        }

        public RadeApplication StreamedPart(ulong uid)
        {
            RadeApplication part;
            return this.streamed.TryGetValue(uid, out part) ? part : null;
        }

        /// <summary>
        /// Publishes a new streamed application (id 0) or replaces an existing one, under the same
        /// rules as Write; its streamed part takes the application's browser name and common uid.
        /// </summary>
        public IMAResult WriteStreamed(ulong id, ImaCommonAppDetailsV1 common, RadeApplication part, out ulong commonUid, out string browserName)
        {
            commonUid = 0;
            browserName = String.Empty;
            if (common == null || common.App == null || part == null)
                return IMAResult.InvalidArgument;
            if (id != 0 && (StreamedPart(id) == null || ByUid(id) == null))
                return IMAResult.EntryNotFound;
            ulong appUid;
            IMAResult result = Write(id, common.App.AppProtocolType, ToDetails(common), ImaUtil.ImaObjectRadeApp, out appUid, out browserName);
            if (result.IsError)
                return result;
            part.BrowserName = browserName;
            part.CommonAppUid = commonUid = ByUid(appUid).CommonUid;
            this.streamed[appUid] = part;
            return IMAResult.Success;
        }

        /// <summary>
        /// Writes the streamed part of an application that also runs installed: a new one (id 0)
        /// for an application that has none, or a replacement. It takes the browser name of the
        /// application its common uid names.
        /// </summary>
        public IMAResult WriteStreamedPart(ulong id, RadeApplication part, out ulong uid, out string browserName)
        {
            uid = 0;
            browserName = String.Empty;
            if (part == null)
                return IMAResult.InvalidArgument;
            PublishedApplication published = ByCommonUid(part.CommonAppUid);
            if (published == null || (id != 0 && StreamedPart(id) == null))
                return IMAResult.EntryNotFound;
            if (id == 0)
            {
                if (this.streamed.Values.Any(p => p.CommonAppUid == part.CommonAppUid))
                    return IMAResult.InvalidArgument;
                id = new UID(1, ImaUtil.ImaObjectRadeApp, ++this.nextId).Value;
            }
            part.BrowserName = published.Details.App5.BrowserName;
            this.streamed[id] = part;
            uid = id;
            browserName = part.BrowserName;
            return IMAResult.Success;
        }

        /// <summary>Removes a streamed application with its streamed part.</summary>
        public bool RemoveStreamed(ulong appUid)
        {
            return StreamedPart(appUid) != null && Remove(appUid) && this.streamed.Remove(appUid);
        }

        public bool RemoveStreamedPart(ulong uid)
        {
            return this.streamed.Remove(uid);
        }

        /// <summary>A streamed application's common details as the details the common listing is built from.</summary>
        private static MFAppDetailsV6 ToDetails(ImaCommonAppDetailsV1 common)
        {
            ImaCommonAppDetails item = common.App;
            MFAppDetailsV6 details = new MFAppDetailsV6();
            details.SetDefaults();
            MFAppDetailsV5 app = details.App5;
            app.BrowserName = item.BrowserName;
            app.FriendlyName = item.FriendlyName;
            app.Description = item.Description;
            app.CommonAppFolder = item.CommonAppFolder;
            app.UserTable = new MFAppDetailsUserTable { Users = item.Users ?? new string[0] };
            app.Folder = item.Folder;
            app.PNIcon = item.PNIcon;
            app.PNAttributes = item.PNAttributes;
            app.DesktopIntegrate = item.DesktopIntegrate;
            app.PublishingSettings = item.PublishingSettings;
            app.StartMenuLocation = item.StartMenuLocation;
            app.RootStartMenuLocationInProgramsFolder = item.RootStartMenuLocationInProgramsFolder;
            app.EnableRemoteAccess = item.EnableRemoteAccess;
            app.AccessSettings = item.AccessSettings;
            app.AccessConditions = item.AccessConditions;
            details.IconFile = common.IconFile ?? new byte[0];
            return details;
        }
    }

    internal sealed partial class StreamedApplicationService : SubSystem, IFarmStreamedApplications
    {
        private readonly object sync = new object();
        private readonly FarmApplications applications;

        /// <summary>No account may work offline until an administrator allows it.</summary>
        private string[] offlineUsers = new string[0];

        public StreamedApplicationService(FarmApplications applications)
        {
            this.applications = applications;
        }

        public IMAResult EnumerateOfflineUsers(out string[] dns)
        {
            lock (this.sync)
                dns = this.offlineUsers.ToArray();
            return IMAResult.Success;
        }

        /// <summary>The list replaces the accounts allowed offline; each is an account DN.</summary>
        public IMAResult SetOfflineUsers(string[] dns)
        {
            if (dns.Any(String.IsNullOrEmpty))
                return IMAResult.InvalidArgument;
            lock (this.sync)
                this.offlineUsers = dns.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            return IMAResult.Success;
        }

        public IMAResult WriteApplicationV1(ImaCommonAppDetailsV1 comApp, RadeApplication radeApp, ulong appUid, bool notify, out ulong uid, out string browserName)
        {
            uid = 0;
            browserName = String.Empty;
            if (!InProfile(radeApp))
                return IMAResult.InvalidArgument;
            lock (this.applications.Sync)
                return this.applications.WriteStreamed(appUid, comApp, radeApp, out uid, out browserName);
        }

        public IMAResult ReadApplicationV1(ulong uid, bool readFromLhc, out RadeApplication radeApp, out ImaCommonAppDetailsV1 comApp)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByUid(uid);
                radeApp = this.applications.StreamedPart(uid);
                if (published == null || radeApp == null)
                {
                    radeApp = new RadeApplication();
                    radeApp.SetDefaults();
                    comApp = new ImaCommonAppDetailsV1();
                    comApp.SetDefaults();
                    return IMAResult.EntryNotFound;
                }
                comApp = new ImaCommonAppDetailsV1 { App = published.Common, IconFile = published.Details.IconFile };
                return IMAResult.Success;
            }
        }

        public IMAResult DeleteApplication(ulong appUid)
        {
            lock (this.applications.Sync)
                return this.applications.RemoveStreamed(appUid) ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        public IMAResult WriteRadeOnlyApplicationDetails(ulong appUid, string appProtocol, bool notify, RadeApplication radeApp, out ulong uid, out string browserName)
        {
            uid = 0;
            browserName = String.Empty;
            if (!InProfile(radeApp))
                return IMAResult.InvalidArgument;
            lock (this.applications.Sync)
                return this.applications.WriteStreamedPart(appUid, radeApp, out uid, out browserName);
        }

        /// <summary>
        /// A streamed application launches a program of its profile; a profile the farm cannot read
        /// is taken as it is given.
        /// </summary>
        private static bool InProfile(RadeApplication radeApp)
        {
            try
            {
                return radeApp == null || ProfileReader.ReadProfileApps(radeApp.RadePrimaryPackageAddress).Any(a => a.Name == radeApp.ApplicationToLaunchFromPackage);
            }
            catch (Exception)
            {
                return true;
            }
        }

        public IMAResult ReadRadeOnlyApplicationByBrowserName(string browserName, bool readFromLhc, out RadeApplication radeApp)
        {
            lock (this.applications.Sync)
                return ReadRadeOnlyApplication(this.applications.StreamedUidByBrowserName(browserName), readFromLhc, out radeApp);
        }

        public IMAResult ReadRadeOnlyApplication(ulong uid, bool readFromLhc, out RadeApplication radeApp)
        {
            lock (this.applications.Sync)
            {
                radeApp = this.applications.StreamedPart(uid);
                if (radeApp != null)
                    return IMAResult.Success;
                radeApp = new RadeApplication();
                radeApp.SetDefaults();
                return IMAResult.EntryNotFound;
            }
        }

        public IMAResult GetUidByBrowserName(string browserName, out ulong uid)
        {
            lock (this.applications.Sync)
                uid = this.applications.StreamedUidByBrowserName(browserName);
            return uid == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult DeleteRadeOnlyApplication(ulong appUid)
        {
            lock (this.applications.Sync)
                return this.applications.RemoveStreamedPart(appUid) ? IMAResult.Success : IMAResult.EntryNotFound;
        }
    }
}

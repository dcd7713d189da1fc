// Stand-in for the published-application subsystems of the XenApp farm behind the native remote
// access client: the common application subsystem (IComApp) and the installed application
// subsystem (IMFApp), sharing one in-memory list of published applications in the application
// folders. Only the calls that the application jobs make are served. Each is declared below as the
// product's interface declares it (subsystem, event code, parameters), so requests and replies go
// through the product's own marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IComApp (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.Application)]
    internal partial interface IFarmCommonApplications
    {
        [EventHandler(0x0200, Routing = EventRouting.Best)]
        IMAResult GetRootFolderId(out ulong rootFolderUid);

        [EventHandler(0x0212, Routing = EventRouting.Best)]
        IMAResult GetFolderDN(ulong folderUid, out string folderDN);

        [EventHandler(0x034E, Routing = EventRouting.Best)]
        IMAResult EnumAppsWithDetails(bool readFromLhc, out ImaCommonAppDetails[] apps);

        [EventHandler(0x035A, Routing = EventRouting.Best)]
        IMAResult GetApplicationCommonDetailsByBrowserNameV1(string browserName, bool readFromLhc, out ImaCommonAppDetailsV1 app);
    }

    /// <summary>The calls of IMFApp (Obrotro.IMA.Interop) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.MFApp)]
    internal partial interface IFarmInstalledApplications
    {
        // IMA_EVENT_READ_APPLICATION_BY_BROWSER_NAME_V5
        [EventHandler(0x40)]
        IMAResult ReadApplicationByBrowserNameV5(string browserName, bool readLhc, out MFAppDetailsV5 app);

        // IMA_EVENT_DELETE_APPLICATION
        [EventHandler(3)]
        IMAResult DeleteApplication(ulong appUid);

        // IMA_EVENT_READ_APPLICATION_V7
        [EventHandler(0x49)]
        IMAResult ReadApplicationV7(ulong appUid, bool readLhc, out MFAppDetailsV6 app);

        // IMA_EVENT_WRITE_APPLICATION_V7
        [EventHandler(0x48)]
        IMAResult WriteApplicationV7(ulong id, bool validateLogOn, string appProtocol, bool notify, MFAppDetailsV6 app,
            out ulong appUid, out string browserName);
    }

    /// <summary>
    /// The published applications of the farm, each in one of its application folders.
    /// </summary>
    internal sealed partial class FarmApplications
    {
        private const string RootFolderName = "Applications";

        private readonly ImaFarm farm;
        private readonly List<PublishedApplication> apps = new List<PublishedApplication>();
        private uint nextId;

        public FarmApplications(ImaFarm farm)
        {
            this.farm = farm;
            RootFolderUid = new UID(1, ImaUtil.ImaObjectCommonAppFolder, 1).Value;
            // The farm comes with one installed application, published on the servers of Zone-A.
            MFAppDetailsV6 calculator = new MFAppDetailsV6();
            calculator.SetDefaults();
            calculator.App5.BrowserName = calculator.App5.FriendlyName = "Calculator";
            calculator.App5.DefaultInitialProgram = @"C:\Windows\System32\calc.exe";
            calculator.App5.CommonAppFolder = RootFolderUid;
            calculator.App5.ServerTable.ServerArray = farm.Hosts.Where(h => h.Zone == "Zone-A").Select(h => h.Uid).ToArray();
            ulong uid;
            string browserName;
            Write(0, ImaUtil.AppProtocolIca.ToString(System.Globalization.CultureInfo.InvariantCulture), calculator, ImaUtil.ImaObjectMFApp, out uid, out browserName);
        }

        public ulong RootFolderUid { get; private set; }

        public object Sync
        {
            get { return this.apps; }
        }

        public string FolderDN(ulong folderUid)
        {
            return this.folders.PathOf(folderUid);
        }

        public IEnumerable<PublishedApplication> All
        {
            get { return this.apps; }
        }

        public PublishedApplication ByBrowserName(string browserName)
        {
            return this.apps.FirstOrDefault(a => String.Equals(a.Details.App5.BrowserName, browserName, StringComparison.OrdinalIgnoreCase));
        }

        public PublishedApplication ByUid(ulong appUid)
        {
            return this.apps.FirstOrDefault(a => a.AppUid == appUid);
        }

        /// <summary>
        /// The browser name the farm gives an application sent without one: its display name,
        /// followed by a number where an application elsewhere has that name; none (null) where
        /// an application in the same folder has that display name.
        /// </summary>
        private string FreeBrowserName(string displayName, ulong folderUid)
        {
            if (this.apps.Any(a => a.Details.App5.CommonAppFolder == folderUid && a.Details.App5.FriendlyName == displayName))
                return null;
            string name = displayName;
            for (int number = 1; ByBrowserName(name) != null; number++)
                name = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1}", displayName, number);
            return name;
        }

        public bool Remove(ulong appUid)
        {
            return this.apps.RemoveAll(a => a.AppUid == appUid) > 0;
        }

        /// <summary>
        /// Publishes a new application (id 0; its uid of the given object type) or replaces the
        /// details of an existing one. The browser name must be unique in the farm (when none is
        /// sent, the farm makes one, see FreeBrowserName), the folder must exist and every entry
        /// in the server table must be a server or a worker group of the farm.
        /// </summary>
        public IMAResult Write(ulong id, string protocol, MFAppDetailsV6 details, ushort objectType, out ulong appUid, out string browserName)
        {
            appUid = 0;
            browserName = String.Empty;
            if (details == null || details.App5 == null)
                return IMAResult.InvalidArgument;
            MFAppDetailsV5 app = details.App5;
            if (String.IsNullOrEmpty(app.BrowserName))
                app.BrowserName = FreeBrowserName(app.FriendlyName, app.CommonAppFolder);
            if (String.IsNullOrEmpty(app.BrowserName))
                return IMAResult.InvalidArgument;
            if (FolderDN(app.CommonAppFolder) == null)
                return IMAResult.EntryNotFound;
            ulong[] servers = app.ServerTable == null ? new ulong[0] : (app.ServerTable.ServerArray ?? new ulong[0]);
            if (servers.Any(uid => !this.farm.Hosts.Any(h => h.Uid == uid) && GroupByUid(uid) == null))
                return IMAResult.EntryNotFound;
            PublishedApplication named = ByBrowserName(app.BrowserName);

            PublishedApplication published;
            if (id == 0)
            {
                if (named != null)
                    return IMAResult.InvalidArgument;
                uint number = ++this.nextId;
                published = new PublishedApplication
                {
                    AppUid = new UID(1, objectType, number).Value,
                    CommonUid = new UID(1, ImaUtil.ImaObjectCommonApp, number).Value,
                };
                this.apps.Add(published);
            }
            else
            {
                published = ByUid(id);
                if (published == null)
                    return IMAResult.EntryNotFound;
                if (named != null && named != published)
                    return IMAResult.InvalidArgument;
                app.SequenceNumber = published.Details.App5.SequenceNumber;
            }
            app.SequenceNumber++;
            published.Protocol = protocol ?? String.Empty;
            published.Details = details;
            appUid = published.AppUid;
            browserName = app.BrowserName;
            return IMAResult.Success;
        }
    }

    internal sealed class PublishedApplication
    {
        public ulong AppUid;
        public ulong CommonUid;
        public string Protocol;
        public MFAppDetailsV6 Details;
        /// <summary>The content object as written, for a published content item (else null).</summary>
        public ImaContentDataObject4 Content;

        /// <summary>The application as the common application subsystem describes it.</summary>
        public ImaCommonAppDetails Common
        {
            get
            {
                MFAppDetailsV5 app = Details.App5;
                return new ImaCommonAppDetails
                {
                    CommonAppUid = CommonUid,
                    ApplicationId = AppUid,
                    EnableRemoteAccess = app.EnableRemoteAccess,
                    CommonAppFolder = app.CommonAppFolder,
                    BrowserName = app.BrowserName,
                    FriendlyName = app.FriendlyName,
                    Description = app.Description,
                    PNIcon = app.PNIcon,
                    PNAttributes = app.PNAttributes,
                    PublishingSettings = app.PublishingSettings,
                    StartMenuLocation = app.StartMenuLocation,
                    RootStartMenuLocationInProgramsFolder = app.RootStartMenuLocationInProgramsFolder,
                    AppProtocolType = Protocol,
                    Users = app.UserTable == null ? new string[0] : app.UserTable.Users,
                    Folder = app.Folder,
                    ContentPath = Content == null ? String.Empty : Content.Content3.ContentPath,
                    DesktopIntegrate = app.DesktopIntegrate,
                    AccessSettings = app.AccessSettings,
                    AccessConditions = app.AccessConditions,
                };
            }
        }
    }

    internal sealed partial class CommonApplicationService : SubSystem, IFarmCommonApplications
    {
        private readonly FarmApplications applications;

        public CommonApplicationService(FarmApplications applications)
        {
            this.applications = applications;
        }

        public IMAResult GetRootFolderId(out ulong rootFolderUid)
        {
            rootFolderUid = this.applications.RootFolderUid;
            return IMAResult.Success;
        }

        public IMAResult GetFolderDN(ulong folderUid, out string folderDN)
        {
            folderDN = this.applications.FolderDN(folderUid) ?? String.Empty;
            return folderDN.Length == 0 ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        public IMAResult EnumAppsWithDetails(bool readFromLhc, out ImaCommonAppDetails[] apps)
        {
            lock (this.applications.Sync)
                apps = this.applications.All.Select(a => a.Common).ToArray();
            return IMAResult.Success;
        }

        public IMAResult GetApplicationCommonDetailsByBrowserNameV1(string browserName, bool readFromLhc, out ImaCommonAppDetailsV1 app)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByBrowserName(browserName);
                if (published == null)
                {
                    app = new ImaCommonAppDetailsV1();
                    app.SetDefaults();
                    return IMAResult.EntryNotFound;
                }
                app = new ImaCommonAppDetailsV1 { App = published.Common, IconFile = published.Details.IconFile };
                return IMAResult.Success;
            }
        }
    }

    internal sealed partial class InstalledApplicationService : SubSystem, IFarmInstalledApplications
    {
        private readonly FarmApplications applications;

        public InstalledApplicationService(FarmApplications applications)
        {
            this.applications = applications;
        }

        public IMAResult ReadApplicationByBrowserNameV5(string browserName, bool readLhc, out MFAppDetailsV5 app)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByBrowserName(browserName);
                if (published == null)
                {
                    app = new MFAppDetailsV5();
                    app.SetDefaults();
                    return IMAResult.EntryNotFound;
                }
                app = published.Details.App5;
                return IMAResult.Success;
            }
        }

        public IMAResult ReadApplicationV7(ulong appUid, bool readLhc, out MFAppDetailsV6 app)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByUid(appUid);
                if (published == null)
                {
                    app = new MFAppDetailsV6();
                    app.SetDefaults();
                    return IMAResult.EntryNotFound;
                }
                app = published.Details;
                return IMAResult.Success;
            }
        }

        public IMAResult DeleteApplication(ulong appUid)
        {
            lock (this.applications.Sync)
                return this.applications.Remove(appUid) ? IMAResult.Success : IMAResult.EntryNotFound;
        }

        public IMAResult WriteApplicationV7(ulong id, bool validateLogOn, string appProtocol, bool notify, MFAppDetailsV6 app,
            out ulong appUid, out string browserName)
        {
            lock (this.applications.Sync)
                return this.applications.Write(id, appProtocol, app, ImaUtil.ImaObjectMFApp, out appUid, out browserName);
        }
    }
}

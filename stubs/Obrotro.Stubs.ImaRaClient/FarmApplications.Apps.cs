// Stand-in for the published-application calls of the XenApp farm that the application jobs make
// beyond listing and writing: look-ups by browser name and by id, applications by folder, server,
// worker group and user, the farm's file types and their association with applications, and the
// launch file of an application. Each call is declared below as the product's interface declares it
// (subsystem, event code, routing, parameters), so requests and replies go through the product's
// own marshalling (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;
using Obrotro.IMA.SubSystems;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmCommonApplications
    {
        [EventHandler(0x0525, Routing = EventRouting.Best)]
        IMAResult BrowserNameToApplicationIdV2(string browserName, bool readFromLhc, out ulong appUid);

        [EventHandler(0x034F, Routing = EventRouting.Best)]
        IMAResult EnumerateAppsForFolder(ulong folderUid, bool readFromLhc, out ImaCommonAppDetails[] apps);

        [EventHandler(0x0350, Routing = EventRouting.Best)]
        IMAResult GetCommonAppUidByAppId(ulong uid, bool readFromLhc, out ulong commonUid);

        [EventHandler(0x0522, Routing = EventRouting.Best)]
        IMAResult GetApplicationCommonDetails(ulong uid, bool readFromLhc, out ImaCommonAppDetails app);

        [EventHandler(0x0357, Routing = EventRouting.Best)]
        IMAResult GetApplicationCommonDetailsV1(ulong uid, bool readFromLhc, out ImaCommonAppDetailsV1 app);

        [EventHandler(0x0600, Routing = EventRouting.Best)]
        IMAResult SearchForAppsByUser(string userDN, string[] groupDns, out ApplicationSearchHit[] apps);

        [EventHandler(0x051D, Routing = EventRouting.Best)]
        IMAResult GetFileTypeUidByName(string fileTypeName, bool readFromLhc, out ulong fileTypeUid);

        [EventHandler(0x051C, Routing = EventRouting.Best)]
        IMAResult GetFileTypesByBrowserName(string browserName, bool readFromLhc, out ImaFileType[] fileTypes);

        [EventHandler(0x0519, Routing = EventRouting.Best)]
        IMAResult GetFileTypesByExecutable(string executable, bool readFromLhc, out ImaFileType[] fileTypes);

        [EventHandler(0x0518, Routing = EventRouting.Best)]
        IMAResult GetFileTypeApplications(ulong fileTypeUid, bool readFromLhc, out FileTypeApplication[] apps);

        // ResetAppFta(ulong appUid, uint size, bool readFromLhc, [NoArraySize] ulong[] fileTypeUids):
        // the caller's custom marshaller sends the uids with no count in front, which the plain
        // request reader cannot take apart, so this handler reads the request itself.
        [EventHandler(0x051F, Routing = EventRouting.Best)]
        Message ResetAppFta(Message request);
    }

    internal partial interface IFarmInstalledApplications
    {
        // IMA_EVENT_ENUM_APPS_WITH_DETAILS_V2
        [EventHandler(0x42)]
        IMAResult EnumAppsWithDetailsV2(bool readLhc, ulong serverUid, out MFAppDetailsV5AndUid[] apps);

        // IMA_EVENT_CREATE_ICAFILE
        [EventHandler(6)]
        IMAResult CreateIcaFile(ulong appUid, MFAppIcaFile config, out string[] data);
    }

    internal sealed partial class FarmApplications
    {
        /// <summary>The object type in the UID of a file type.</summary>
        private const ushort FileTypeObjectType = 0x0219;

        /// <summary>The farm's file types, known to its servers; each lists the applications associated with it.</summary>
        private readonly List<FarmFileType> fileTypes = new List<FarmFileType>
        {
            NewFileType(1, "txtfile", "Text Document", new[] { ".txt", ".log" }, new[] { "text/plain" }, new[] { "notepad.exe" }),
            NewFileType(2, "Paint.Picture", "Bitmap Image", new[] { ".bmp", ".dib" }, new[] { "image/bmp" }, new[] { "mspaint.exe" }),
            NewFileType(3, "htmlfile", "HTML Document", new[] { ".htm", ".html" }, new[] { "text/html" }, new[] { "iexplore.exe", "notepad.exe" }),
        };

        public PublishedApplication ByCommonUid(ulong commonUid)
        {
            return this.apps.FirstOrDefault(a => a.CommonUid == commonUid);
        }

        public IEnumerable<FarmFileType> FileTypes
        {
            get { return this.fileTypes; }
        }

        public FarmFileType FileTypeByName(string name)
        {
            return this.fileTypes.FirstOrDefault(t => String.Equals(t.Type.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Associates an application with exactly the given file types.</summary>
        public IMAResult ResetFileTypes(ulong commonUid, ulong[] fileTypeUids)
        {
            if (ByCommonUid(commonUid) == null)
                return IMAResult.EntryNotFound;
            if (fileTypeUids.Any(uid => !this.fileTypes.Any(t => t.Uid == uid)))
                return IMAResult.EntryNotFound;
            foreach (FarmFileType fileType in this.fileTypes)
            {
                fileType.Apps.Remove(commonUid);
                if (fileTypeUids.Contains(fileType.Uid))
                    fileType.Apps.Add(commonUid);
            }
            return IMAResult.Success;
        }

        /// <summary>An existing worker group of the farm, or null.</summary>
        public WorkerGroup GroupByUid(ulong uid)
        {
            WorkerGroup group;
            return this.farm.Service<WorkerGroupService>(SubSystemId.WorkerGroup).ReadWorkerGroup(uid, out group).IsError ? null : group;
        }

        /// <summary>
        /// The servers an application runs on: those of its server table and those of the worker
        /// groups in it.
        /// </summary>
        public IEnumerable<FarmHost> ServersOf(PublishedApplication app)
        {
            ulong[] entries = app.Details.App5.ServerTable == null ? new ulong[0] : (app.Details.App5.ServerTable.ServerArray ?? new ulong[0]);
            List<ulong> uids = new List<ulong>();
            foreach (ulong uid in entries)
            {
                WorkerGroup group = this.farm.Hosts.Any(h => h.Uid == uid) ? null : GroupByUid(uid);
                uids.AddRange(group == null ? new[] { uid } : (group.Data.ServerUIDs ?? new ulong[0]));
            }
            return this.farm.Hosts.Where(h => uids.Contains(h.Uid));
        }

        /// <summary>
        /// The installed applications of a server (those published to it or to a worker group
        /// holding it) or of a worker group (those published to it); null for neither.
        /// </summary>
        public IEnumerable<PublishedApplication> PublishedTo(ulong serverOrGroupUid)
        {
            IEnumerable<PublishedApplication> installed = this.apps.Where(a => a.Content == null);
            FarmHost host = this.farm.Hosts.FirstOrDefault(h => h.Uid == serverOrGroupUid);
            if (host != null)
                return installed.Where(a => ServersOf(a).Contains(host)).ToList();
            if (GroupByUid(serverOrGroupUid) != null)
                return installed.Where(a => (a.Details.App5.ServerTable.ServerArray ?? new ulong[0]).Contains(serverOrGroupUid)).ToList();
            return null;
        }

        /// <summary>
        /// Publishes a new content item (id 0) or replaces an existing one, under the same rules as
        /// Write; the common application subsystem lists it with the applications.
        /// </summary>
        public IMAResult WriteContent(ulong id, ImaContentDataObject4 content, out ulong appUid, out string browserName)
        {
            appUid = 0;
            browserName = String.Empty;
            if (content == null || content.Content3 == null)
                return IMAResult.InvalidArgument;
            ImaContentDataObject3 item = content.Content3;
            if (String.IsNullOrEmpty(item.BrowserName))
                item.BrowserName = FreeBrowserName(item.FriendlyName, item.FolderUid);
            if (String.IsNullOrEmpty(item.BrowserName))
                return IMAResult.InvalidArgument;
            if (FolderDN(item.FolderUid) == null)
                return IMAResult.EntryNotFound;
            PublishedApplication named = ByBrowserName(item.BrowserName);

            PublishedApplication published;
            if (id == 0)
            {
                if (named != null)
                    return IMAResult.InvalidArgument;
                uint number = ++this.nextId;
                published = new PublishedApplication
                {
                    AppUid = new UID(1, ImaUtil.ImaObjectContent, number).Value,
                    CommonUid = new UID(1, ImaUtil.ImaObjectCommonApp, number).Value,
                    Protocol = ImaUtil.AppProtocolIca.ToString(CultureInfo.InvariantCulture),
                };
                this.apps.Add(published);
            }
            else
            {
                published = ByUid(id);
                if (published == null || published.Content == null)
                    return IMAResult.EntryNotFound;
                if (named != null && named != published)
                    return IMAResult.InvalidArgument;
                item.SequenceNumber = published.Content.Content3.SequenceNumber;
            }
            item.SequenceNumber++;
            published.Content = content;
            published.Details = ToDetails(content);
            appUid = published.AppUid;
            browserName = item.BrowserName;
            return IMAResult.Success;
        }

        /// <summary>
        /// The lines of the launch file of an installed application: its own name, program and
        /// servers, with the connection settings asked for (a window size of 0 keeps the
        /// application's own).
        /// </summary>
        public IMAResult LaunchFile(ulong appUid, MFAppIcaFile config, out string[] lines)
        {
            lines = new string[0];
            PublishedApplication published = ByUid(appUid);
            if (published == null || published.Content != null)
                return IMAResult.EntryNotFound;
            MFAppDetailsV5 app = published.Details.App5;
            FarmHost[] servers = ServersOf(published).Where(h => h.Online).ToArray();
            if (servers.Length == 0)
                return IMAResult.DestinationUnreachable;

            string window = config.WindowPercent != 0 ? config.WindowPercent + "%"
                : config.WindowWidth != 0 && config.WindowHeight != 0 ? config.WindowWidth + "x" + config.WindowHeight
                : app.DefaultWindowWidth + "x" + app.DefaultWindowHeight;
            List<string> file = new List<string>
            {
                "[" + app.BrowserName + "]",
                "DisplayName=" + app.FriendlyName,
                "Address=" + servers[0].Address,
                "Servers=" + String.Join(",", servers.Select(h => h.Name)),
                "InitialProgram=" + app.DefaultInitialProgram,
                "WorkingDirectory=" + app.DefaultWorkDirectory,
                "WindowSize=" + window,
                "ColorDepth=" + config.ColorDepth,
                "EncryptionLevel=" + config.EncryptionLevel,
                "AudioLevel=" + config.AudioLevel,
                "Seamless=" + OnOff(config.UseSeamless),
                "Compression=" + OnOff(config.UseCompression),
                "Ssl=" + OnOff(config.UseSsl),
            };
            if (!String.IsNullOrEmpty(config.HttpServerName))
                file.Add("HttpServer=" + config.HttpServerName + (config.HttpServerPort != 0 ? ":" + config.HttpServerPort : String.Empty));
            lines = file.ToArray();
            return IMAResult.Success;
        }

        private static string OnOff(bool value)
        {
            return value ? "On" : "Off";
        }

        /// <summary>A content item as the installed-application details the common listing is built from.</summary>
        private static MFAppDetailsV6 ToDetails(ImaContentDataObject4 content)
        {
            ImaContentDataObject3 item = content.Content3;
            MFAppDetailsV6 details = new MFAppDetailsV6();
            details.SetDefaults();
            MFAppDetailsV5 app = details.App5;
            app.BrowserName = item.BrowserName;
            app.FriendlyName = item.FriendlyName;
            app.Description = item.Description;
            app.CommonAppFolder = item.FolderUid;
            app.UserTable = item.UserTable;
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
            app.SequenceNumber = item.SequenceNumber;
            details.IconFile = content.IconFile ?? new byte[0];
            return details;
        }

        private static FarmFileType NewFileType(uint number, string name, string description, string[] extensions, string[] mimeTypes, string[] executables)
        {
            return new FarmFileType
            {
                Uid = new UID(1, FileTypeObjectType, number).Value,
                Type = new ImaFileTypeFull { Name = name, Description = description, Extensions = extensions, MimeTypes = mimeTypes, Executables = executables },
            };
        }
    }

    internal sealed class FarmFileType
    {
        public ulong Uid;
        public ImaFileTypeFull Type;
        /// <summary>The common UIDs of the applications associated with the file type.</summary>
        public readonly List<ulong> Apps = new List<ulong>();

        public ImaFileType Brief
        {
            get { return new ImaFileType { FileTypeUid = Uid, Name = Type.Name, Description = Type.Description, Extensions = Type.Extensions }; }
        }
    }

    internal sealed partial class CommonApplicationService
    {
        /// <summary>The reply version of a call (the product's default).</summary>
        private const ushort ReplyVersion = 1;

        public IMAResult BrowserNameToApplicationIdV2(string browserName, bool readFromLhc, out ulong appUid)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByBrowserName(browserName);
                appUid = published == null ? 0 : published.AppUid;
                return published == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>The applications (and content items) in one application folder.</summary>
        public IMAResult EnumerateAppsForFolder(ulong folderUid, bool readFromLhc, out ImaCommonAppDetails[] apps)
        {
            lock (this.applications.Sync)
            {
                bool known = this.applications.FolderDN(folderUid) != null;
                apps = !known ? new ImaCommonAppDetails[0]
                    : this.applications.All.Where(a => a.Details.App5.CommonAppFolder == folderUid).Select(a => a.Common).ToArray();
                return known ? IMAResult.Success : IMAResult.EntryNotFound;
            }
        }

        public IMAResult GetCommonAppUidByAppId(ulong uid, bool readFromLhc, out ulong commonUid)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByUid(uid);
                commonUid = published == null ? 0 : published.CommonUid;
                return published == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult GetApplicationCommonDetails(ulong uid, bool readFromLhc, out ImaCommonAppDetails app)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByCommonUid(uid);
                if (published == null)
                {
                    app = new ImaCommonAppDetails();
                    app.SetDefaults();
                    return IMAResult.EntryNotFound;
                }
                app = published.Common;
                return IMAResult.Success;
            }
        }

        public IMAResult GetApplicationCommonDetailsV1(ulong uid, bool readFromLhc, out ImaCommonAppDetailsV1 app)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByCommonUid(uid);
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

        /// <summary>The applications published to the user or to one of the user's groups.</summary>
        public IMAResult SearchForAppsByUser(string userDN, string[] groupDns, out ApplicationSearchHit[] apps)
        {
            string[] accounts = new[] { userDN }.Concat(groupDns ?? new string[0]).ToArray();
            lock (this.applications.Sync)
            {
                apps = this.applications.All
                    .Where(a => a.Details.App5.UserTable != null && (a.Details.App5.UserTable.Users ?? new string[0]).Any(u => accounts.Contains(u, StringComparer.OrdinalIgnoreCase)))
                    .Select(a => new ApplicationSearchHit
                    {
                        ApplicationUid = a.AppUid,
                        ApplicationName = a.Details.App5.BrowserName,
                        EncryptionLevel = a.Details.App5.DefaultEncryptionLevel,
                        PNIcon = a.Details.App5.PNIcon ?? new ImaPNIconV1(),
                        CmcFolder = a.Details.App5.Folder ?? String.Empty,
                    })
                    .ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult GetFileTypeUidByName(string fileTypeName, bool readFromLhc, out ulong fileTypeUid)
        {
            lock (this.applications.Sync)
            {
                FarmFileType fileType = this.applications.FileTypeByName(fileTypeName);
                fileTypeUid = fileType == null ? 0 : fileType.Uid;
                return fileType == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult GetFileTypesByBrowserName(string browserName, bool readFromLhc, out ImaFileType[] fileTypes)
        {
            lock (this.applications.Sync)
            {
                PublishedApplication published = this.applications.ByBrowserName(browserName);
                fileTypes = published == null ? new ImaFileType[0]
                    : this.applications.FileTypes.Where(t => t.Apps.Contains(published.CommonUid)).Select(t => t.Brief).ToArray();
                return published == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>The file types that a program (named by its file name or its path) opens.</summary>
        public IMAResult GetFileTypesByExecutable(string executable, bool readFromLhc, out ImaFileType[] fileTypes)
        {
            lock (this.applications.Sync)
            {
                fileTypes = this.applications.FileTypes
                    .Where(t => t.Type.Executables.Any(e => String.Equals(e, executable.Split('\\').Last(), StringComparison.OrdinalIgnoreCase)))
                    .Select(t => t.Brief).ToArray();
            }
            return IMAResult.Success;
        }

        public IMAResult GetFileTypeApplications(ulong fileTypeUid, bool readFromLhc, out FileTypeApplication[] apps)
        {
            lock (this.applications.Sync)
            {
                FarmFileType fileType = this.applications.FileTypes.FirstOrDefault(t => t.Uid == fileTypeUid);
                apps = fileType == null ? new FileTypeApplication[0]
                    : fileType.Apps.Select(uid => this.applications.ByCommonUid(uid)).Where(a => a != null)
                        .Select(a => new FileTypeApplication { AppUid = a.AppUid, AppName = a.Details.App5.BrowserName }).ToArray();
                return fileType == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public Message ResetAppFta(Message request)
        {
            ulong appUid = (ulong)request.Reader.Read(typeof(ulong));
            uint size = (uint)request.Reader.Read(typeof(uint));
            request.Reader.Read(typeof(bool));
            ulong[] fileTypeUids = new ulong[size];
            for (int i = 0; i < size; i++)
                fileTypeUids[i] = (ulong)request.Reader.Read(typeof(ulong));
            IMAResult result;
            lock (this.applications.Sync)
                result = this.applications.ResetFileTypes(appUid, fileTypeUids);
            Message reply = request.CreateReply(ReplyVersion);
            reply.Writer.Write(result);
            return reply;
        }
    }

    internal sealed partial class InstalledApplicationService
    {
        public IMAResult EnumAppsWithDetailsV2(bool readLhc, ulong serverUid, out MFAppDetailsV5AndUid[] apps)
        {
            lock (this.applications.Sync)
            {
                IEnumerable<PublishedApplication> installed = this.applications.PublishedTo(serverUid);
                apps = installed == null ? new MFAppDetailsV5AndUid[0]
                    : installed.Select(a => new MFAppDetailsV5AndUid { App5 = a.Details.App5, AppUid = a.AppUid }).ToArray();
                return installed == null ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        public IMAResult CreateIcaFile(ulong appUid, MFAppIcaFile config, out string[] data)
        {
            lock (this.applications.Sync)
                return this.applications.LaunchFile(appUid, config, out data);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Service model for published applications; results collect in the base list and per-item
    /// failures go to Handler rather than being thrown, so one bad name does not stop the rest of a
    /// batch.
    /// </summary>
    internal class AppModel : TraceModel<XAApplication>
    {
        /// <summary>
        /// Token that marks a command line as already receiving file-type-association arguments;
        /// any line containing it is left unchanged by the AppendFtaArgument overloads.
        /// </summary>
        private const string s_ftaArgLookup = "%*";
        private const string s_ftaArgSet = @"""%*""";
        /// <summary>
        /// Quoted form appended to an installed app's initial program, e.g. "app.exe" becomes
        /// "app.exe "%*"", so a path with spaces stays one argument.
        /// </summary>
        private const string s_ftaArgAppend = @" ""%*""";
        private const string s_ftaArgSetRade = "%*";
        /// <summary>
        /// Streamed apps get the unquoted form; when there are no parameters yet the leading space
        /// is trimmed, leaving just %*.
        /// </summary>
        private const string s_ftaArgAppendRade = " %*";
        /// <summary>
        /// Per-instance cache from folder UID to folder DN so that listing many apps in one folder
        /// calls GetFolderDN once; it is never cleared, so it lives as long as this model.
        /// </summary>
        private Dictionary<ulong, string> folderCache = new Dictionary<ulong, string>();

        public AppModel(string msg)
            : base(msg)
        {
        }

        public GetAppResults GetAppResults
        {
            get
            {
                // Items and errors are returned together, so a partial listing still reports what
                // failed.
                return new GetAppResults { Apps = Items, ErrorItems = Handler.Errors };
            }
        }

        #region Application creation

        /// <summary>
        /// Set the properties of Installed, Streamed, Content and Installed/Streamed applications.  If a  
        /// streamed application is specified with a file types option, the executable must 
        /// be specified in the file type template profile.  If all other options are valid other 
        /// than the file types, the command fails.  If the force flag is specified, any additional 
        /// file type option is ignored, and the command continues.  If there are other 
        /// sub-command errors, the command fails.
        /// </summary>
        /// <param name="input">
        /// The application names, the application template and the file types to store with the applications.
        /// If the isNewApp flag is passed, the names are new application names to add.
        /// </param>
        /// <param name="isNewApp">
        /// This determines if this is new app or setting update to existing app.
        /// </param>
        internal void SetApps(AppTaskParams input, bool isNewApp)
        {
            if (null == input || null == input.Apps)
            {
                throw new ArgumentNullException("input");
            }

            // File types are checked before any app is touched; on failure the error is already in
            // Handler and nothing is written.
            if (!AppFileTypeModel.ValidateFileTypes(input, Handler))
            {
                return;
            }

            SetAppsInternal(input, isNewApp, this);
        }

        /// <summary>
        /// Static so other models can reuse it with their own handler; the result is false when any
        /// error was recorded, including errors logged before this call.
        /// </summary>
        internal static bool SetAppsInternal(AppTaskParams input, bool isNewApp, TraceModelBase model)
        {
            // ValidateFileTypes runs again here because other callers reach this method without
            // going through SetApps.
            if (!ValidateFileTypes(input, model))
            {
                return false;
            }

            foreach (string app in input.Apps)
            {
                // A null result means that app failed or returned no server app name; the loop
                // continues with the next name.
                string serverApp = SetApp(app, input, isNewApp, model);
                if (serverApp != null)
                {
                    model.Handler.AddPassThruItem(serverApp);
                }
            }
            // Reports overall success from the handler's error list, not from the per-app results.
            return !model.Handler.HasErrors;
        }

        #endregion

        /// <summary>
        /// Removes the applications from the farm.
        /// </summary>
        /// <param name="apps">
        /// Names of the applications to remove.
        /// </param>
        internal void RemoveApps(string[] apps)
        {
            if (null == apps)
            {
                throw new ArgumentNullException("apps");
            }

            foreach (string name in apps)
            {
                // Only names that were actually removed are passed through, so the output lists
                // successes only.
                if (RemoveApp(name))
                {
                    this.Handler.AddPassThruItem(name);
                }
            }
        }

        #region Get-XAApplication status operation

        /// <summary>
        /// Gets a list of applications in this farm.
        /// </summary>
        /// <param name="names">
        /// Match either the BrowserName or FriendlyName.
        /// </param>
        internal void GetAppsByFarm(string[] names)
        {
            // Get every app, just filter them based on browser or friendly names they match.
            ImaCommonAppDetails[] commonApps;
            // One call reads every app in the farm; filtering is then done locally by friendly or
            // browser name.
            if (this.Handler.CheckImaError(
                ImaInterop.ComApp.EnumAppsWithDetails(false, out commonApps),
                LocalizedStrings.ErrorReadingAppsForFarm,
                "EnumAppsWithDetails", null))
            {
                foreach (ImaCommonAppDetails commonApp in commonApps)
                {
                    if (CommandsService.FilterStrings(names, commonApp.FriendlyName, commonApp.BrowserName))
                    {
                        this.Add(GetXAApplication(commonApp));
                    }
                }
            }
        }

        /// <summary>
        /// Gets an application by name.
        /// </summary>
        /// <param name="names">
        /// Match either the BrowserName.
        /// </param>
        internal void GetAppsByName(string[] names)
        {
            if (null == names)
            {
                throw new ArgumentNullException("names");
            }

            // GetAppByName returns null for an unknown name, so nulls can be added to the list;
            // the error itself is recorded by AppConverter.
            AddRange(names.Select(name => GetAppByName(name)));
        }

        /// <summary>
        /// Gets the applications in the indicated folder(s).
        /// </summary>
        /// <param name="folderPath">
        /// Folder paths to read.
        /// </param>
        internal void GetAppsByFolder(string[] folderPath)
        {
            if (null == folderPath)
            {
                throw new ArgumentNullException("folderPath");
            }

            foreach (string folder in folderPath)
            {
                ulong folderUid = FolderConverter.GetAppFolderUid(folder, false, this.Handler);
                // A zero UID means the folder could not be resolved; the converter has already
                // recorded why, so the folder is skipped.
                if (folderUid == 0)
                {
                    continue;
                }

                ImaCommonAppDetails[] commonApps;
                if (this.Handler.CheckImaError(
                        ImaInterop.ComApp.EnumerateAppsForFolder(folderUid, false, out commonApps),
                        LocalizedStrings.ErrorReadingAppsForFolder(folder),
                        "EnumerateAppsForFolder", folder))
                {
                    this.AddRange(commonApps.Select(app => this.GetXAApplication(app)));
                }
            }
        }

        /// <summary>
        /// Gets a list of applications that uses the indicated file types.
        /// </summary>
        /// <param name="fileTypeName">
        /// FileType Name(s) to match.
        /// </param>
        internal void GetAppsByFileType(string[] fileTypeName)
        {
            if (null == fileTypeName)
            {
                throw new ArgumentNullException("fileTypeName");
            }

            foreach (string name in fileTypeName)
            {
                ulong fileTypeId;
                if (this.Handler.CheckImaError(
                        ImaInterop.ComApp.GetFileTypeUidByName(name, false, out fileTypeId),
                        LocalizedStrings.CannotFindFileTypeName(name),
                        "GetFileTypeUidByName", name))
                {
                    FileTypeApplication[] apps;
                    if (this.Handler.CheckImaError(
                            ImaInterop.ComApp.GetFileTypeApplications(fileTypeId, false, out apps),
                            LocalizedStrings.ErrorReadingAppsForfileType(name),
                            "GetFileTypeApplications", name))
                    {
                        // Each app is read again by name to get full details, which costs one
                        // lookup per associated app.
                        this.AddRange(apps.Select(fileTypeApp => GetAppByName(fileTypeApp.AppName)));
                    }
                }
            }
        }

        /// <summary> 
        /// Gets a list of applications that belongs to the indicated load evaluator(s).
        /// </summary>
        /// <param name="loadEvaluatorNames">
        /// LoadEvaluator Name(s) to match.
        /// </param>
        internal void GetAppsByLoadEvaluator(string[] loadEvaluatorNames)
        {
            if (null == loadEvaluatorNames)
            {
                throw new ArgumentNullException("loadEvaluatorNames");
            }

            // Get all the LE assignments from the XML
            ulong[] appUids, leUids; // key, value
            // Assignments come as two parallel arrays: appUids[i] is assigned to leUids[i].
            if (Handler.CheckImaError(
                    ImaInterop.Lms.EnumLoadEvaluatorAssignments(true, out appUids, out leUids),
                    LocalizedStrings.ErrorReadingLoadEvaluatorAssignments,
                    "EnumLoadEvaluatorAssignments", null))
            {
                foreach (string leName in loadEvaluatorNames)
                {
                    GetAppsByLoadEvaluator(leName, appUids, leUids);
                }
            }
        }

        /// <summary>
        /// Gets a list of applications that are assigned to the indicated worker group(s).
        /// </summary>
        /// <param name="workerGroups">
        /// Worker Group Name(s) to match.
        /// </param>
        internal void GetAppsByWorkerGroup(string[] workerGroups)
        {
            if (null == workerGroups)
            {
                throw new ArgumentNullException("workerGroups");
            }

            // Input names may contain patterns; they are expanded to concrete worker groups first.
            foreach (XAWorkerGroup workerGroup in WorkerGroupModel.GetWorkerGroupsByInputName(workerGroups, this))
            {
                Obrotro.IMA.SubSystems.WorkerGroup imaWorkerGroup = WorkerGroupConverter.ResolveWorkerGroup(workerGroup.WorkerGroupName, this.Handler);
                // A group that cannot be resolved is skipped so the remaining groups are still
                // listed.
                if (imaWorkerGroup == null)
                {
                    continue;
                }

                // Enum the apps
                MFAppDetailsV5AndUid[] apps;
                // The worker group UID is passed where GetAppsByServerOnly passes a host UID, so
                // this call is scoped by the UID given.
                if (this.Handler.CheckImaError(
                        ImaInterop.MFApp.EnumAppsWithDetailsV2(false, imaWorkerGroup.UID, out apps),
                        LocalizedStrings.ErrorReadingAppsForServer(workerGroup.WorkerGroupName),
                        "EnumAppsWithDetailsV2", workerGroup.WorkerGroupName))
                {
                    this.AddRange(apps.Select(app => GetAppByName(app.App5.BrowserName)));
                }
            }
        }

        /// <summary>
        /// Gets a list of applications that are assigned to the indicated account(s).
        /// </summary>
        /// <param name="accounts">
        /// Accounts to match.
        /// </param>
        internal void GetAppsByAccount(XAAccount[] accounts)
        {
            if (null == accounts)
            {
                throw new ArgumentNullException("accounts");
            }

            foreach (XAAccount account in accounts)
            {
                // Resolve the DN.
                if (!AccountConverter.ResolveAccountDN(account, this.Handler))
                {
                    continue;
                }

                ApplicationSearchHit[] searchApps;
                if (this.Handler.CheckImaError(
                            ImaInterop.ComApp.SearchForAppsByUser(account.AccountId, new string[0], out searchApps),
                            LocalizedStrings.ErrorReadingAppsForAccount(account.AccountDisplayName),
                            "SearchForAppsByUser", account))
                {
                    // A search hit carries only an app UID, so common details are fetched for each
                    // hit; lookups that fail give null, and GetXAApplication turns null into null.
                    this.AddRange(searchApps.Select(searchApp => this.GetXAApplication(GetApplicationCommonDetails(searchApp.ApplicationUid, this.Handler))));
                }
            }
        }

        /// <summary>
        /// Gets a list of applications that are assigned to the indicated server(s).
        /// </summary>
        /// <param name="servers">
        /// Servers to match.
        /// </param>
        internal void GetAppsByServer(string[] servers, int[] sessions)
        {
            // A null sessions array means listing by server only; an empty array goes on to the
            // session path and matches no session.
            if (null == sessions)
            {
                GetAppsByServerOnly(servers);
                return;
            }

            GetAppsBySession(servers, sessions);
        }

        /// <summary>
        /// Gets a list of applications that are assigned to the indicated server(s).
        /// </summary>
        /// <param name="servers">
        /// Servers to match.
        /// </param>
        internal void GetAppsByServerOnly(string[] servers)
        {
            if (null == servers)
            {
                throw new ArgumentNullException("servers");
            }

            foreach (string server in servers)
            {
                ulong hostUid = ServerConverter.GetServerUid(server, this.Handler);
                if (hostUid == 0)
                {
                    continue;
                }

                MFAppDetailsV5AndUid[] apps;
                if (this.Handler.CheckImaError(
                        ImaInterop.MFApp.EnumAppsWithDetailsV2(false, hostUid, out apps),
                        LocalizedStrings.ErrorReadingAppsForServer(server),
                        "EnumAppsWithDetailsV2", server))
                {
                    this.AddRange(apps.Select(app => GetAppByName(app.App5.BrowserName)));
                }
            }
        }

        /// <summary>
        /// Gets a list of applications that are assigned to the indicated server(s).
        /// </summary>
        /// <param name="servers">
        /// Servers to match.
        /// </param>
        internal void GetAppsBySession(string[] servers, int[] sessions)
        {
            if (servers == null)
            {
                throw new ArgumentNullException("servers");
            }
            if (sessions == null)
            {
                throw new ArgumentNullException("sessions");
            }

            // Browser names are de-duplicated across all servers, so an app running in several
            // matching sessions is listed once.
            List<string> apps = new List<string>();
            foreach (string server in servers)
            {
                uint hostId = ServerConverter.ResolveHostId(server, this.Handler);
                if (hostId == 0)
                {
                    continue;
                }

                BasicSessionInfo[] sessionInfo;
                if (this.Handler.CheckImaError(
                        ImaInterop.Sessions.EnumServerBasicSessions(new HostId(hostId), out sessionInfo),
                        LocalizedStrings.ErrorReadingAppsForServer(server),
                        "EnumServerBasicSessions", server))
                {
                    foreach (BasicSessionInfo session in sessionInfo)
                    {
                        // The duplicate check is a linear search over the list, so cost grows with
                        // the number of distinct apps found.
                        if (!apps.Contains(session.LaunchedBrowserName) && sessions.Contains((int)session.SessionId))
                        {
                            apps.Add(session.LaunchedBrowserName);
                        }
                    }
                }
            }

            AddRange(apps.Select(name => GetAppByName(name)));
        }

        /// <summary>
        /// Gets XA applications from the input.
        /// </summary>
        /// <param name="apps">
        /// XAApplications to read in.
        /// </param>
        internal void GetAppsByObject(XAApplication[] apps)
        {
            if (null == apps)
            {
                throw new ArgumentNullException("apps");
            }

            // Objects are matched again by BrowserName, so the returned data is current rather
            // than copied from the input.
            GetAppsByName(apps.Select(app => app.BrowserName).ToArray());
        }

        /// <summary>
        /// Returns a folder path for an app.
        /// </summary>
        /// <param name="folderUid">
        /// Folder UID to map.
        /// </param>
        internal static string GetAppFolder(ulong folderUid, string app, Dictionary<ulong, string> folderCache, ErrorHandler handler)
        {
            string folder;
            // The folder DN is cached only after a successful read; a failed lookup returns null
            // and is tried again on the next call.
            if (!folderCache.TryGetValue(folderUid, out folder))
            {
                IMAResult result = ImaInterop.ComApp.GetFolderDN(folderUid, out folder);
                if (!handler.CheckImaError(result, LocalizedStrings.ErrorReadingApp(app), "GetFolderDN", app))
                {
                    return null;
                }
                folderCache.Add(folderUid, folder);
            }
            return folder;
        }

        /// <summary>
        /// Gets the XA common application details by the applicationId.
        /// </summary>
        /// <param name="appUid">
        /// Application UID.
        /// </param>
        /// <param name="handler">
        /// Error handler.
        /// </param>
        internal static ImaCommonAppDetails GetApplicationCommonDetails(ulong appUid, ErrorHandler handler)
        {
            ulong commonAppUid;
            // A plain app UID must first be mapped to its common app UID; both lookups report
            // errors with the UID that failed.
            IMAResult result = ImaInterop.ComApp.GetCommonAppUidByAppId(appUid, false, out commonAppUid);
            if (!handler.CheckImaError(result,
                LocalizedStrings.CannotFindAppUid(ImaUtil.ToUidString(appUid)),
                "GetCommonAppUidByAppId", appUid))
            {
                return null;
            }

            ImaCommonAppDetails imaCommonApp;
            result = ImaInterop.ComApp.GetApplicationCommonDetails(commonAppUid, false, out imaCommonApp);
            if (!handler.CheckImaError(result,
                LocalizedStrings.CannotFindAppUid(ImaUtil.ToUidString(commonAppUid)),
                "GetApplicationCommonDetails", commonAppUid))
            {
                return null;
            }
            return imaCommonApp;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Gets a list of applications that are assigned to the indicated load evaluator.
        /// </summary>
        /// <param name="loadEvaluator">
        /// LoadEvaluatorName to match.
        /// </param>
        /// <param name="appUids">
        /// List of app UIDs to compare.
        /// </param>
        /// <param name="leUids">
        /// List of load evaluator UIDs to compare.
        /// </param>
        private void GetAppsByLoadEvaluator(string loadEvaluator, ulong[] appUids, ulong[] leUids)
        {
            LMLoadEvaluatorAndRules leData;
            if (this.Handler.CheckImaError(
                ImaInterop.Lms.QueryLEDataByName(LoadEvaluatorConverter.ToInternalLoadEvaluatorName(loadEvaluator), out leData),
                LocalizedStrings.CannotFindLoadEvaluatorName(loadEvaluator),
                "GetAppsByLoadEvaluator", loadEvaluator))
            {
                // find entity by name and get it's UID
                for (int i = 0; i < leUids.Length; i++)
                {
                    if (leUids[i] == leData.Uid)
                    {
                        // appUids and leUids are indexed together and must have the same length.
                        ImaCommonAppDetails imaAppCommon = GetApplicationCommonDetails(appUids[i], this.Handler);
                        if (imaAppCommon != null)
                        {
                            this.Add(this.GetXAApplication(imaAppCommon));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the application details by name.
        /// </summary>
        /// <param name="name">
        /// Application BrowserName.
        /// </param>
        internal XAApplication GetAppByName(string name)
        {
            ImaCommonAppDetailsV1 imaCommonApp = AppConverter.GetCommonApp(name, this.Handler);
            if (imaCommonApp != null)
            {
                return this.GetXAApplication(imaCommonApp.App);
            }
            return null;
        }

        /// <summary>
        /// Instance overload that supplies this model's folder cache and handler.
        /// </summary>
        internal XAApplication GetXAApplication(ImaCommonAppDetails imaApp)
        {
            return GetXAApplication(imaApp, folderCache, this.Handler);
        }

        /// <summary>
        /// Gets the XA application object from other types.
        /// </summary>
        /// <param name="imaApp">
        /// ImaCommonAppDetails to convert from.
        /// </param>
        /// <param name="folderCache">
        /// Cache of folder paths by folder UID.
        /// </param>
        /// <param name="handler">
        /// Error handler.
        /// </param>
        internal static XAApplication GetXAApplication(ImaCommonAppDetails imaApp, Dictionary<ulong, string> folderCache, ErrorHandler handler)
        {
            if (imaApp == null)
            {
                return null;
            }

            XAApplication obrotroApp = new XAApplication();

            // The folder is read before the common fields are set; a folder read failure leaves
            // FolderPath null but does not stop the conversion.
            obrotroApp.FolderPath = AppModel.GetAppFolder(imaApp.CommonAppFolder, imaApp.BrowserName, folderCache, handler);
            AppConverter.SetCommonApp(obrotroApp, imaApp);

            // Now read out the type-specific data
            string msg = LocalizedStrings.ErrorReadingApp(imaApp.BrowserName);

            // A null ApplicationType becomes 0 and falls through every case, so only the common
            // fields are returned.
            switch (obrotroApp.ApplicationType ?? 0)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    if (!ReadInstalledApp(obrotroApp, msg, handler))
                    {
                        return null;
                    }
                    break;

                case ApplicationType.StreamedToClient:
                    if (!ReadStreamedApp(obrotroApp, msg, handler))
                    {
                        return null;
                    }
                    break;

                // These combined types hold both installed and streamed data; both reads must
                // succeed or the whole app is dropped.
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    if (!ReadInstalledApp(obrotroApp, msg, handler))
                    {
                        return null;
                    }
                    if (!ReadStreamedApp(obrotroApp, msg, handler))
                    {
                        return null;
                    }
                    break;
            }

            return obrotroApp;
        }

        private static bool ReadInstalledApp(XAApplication obrotroApp, string errorMsg, ErrorHandler handler)
        {
            MFAppDetailsV5 mfApp;
            IMAResult result = ImaInterop.MFApp.ReadApplicationByBrowserNameV5(obrotroApp.BrowserName, false, out mfApp);
            if (!handler.CheckImaError(result, errorMsg, "ReadApplicationByBrowserName", obrotroApp))
            {
                return false;
            }
            AppConverter.SetMFApp(obrotroApp, mfApp);

            return true;
        }

        private static bool ReadStreamedApp(XAApplication obrotroApp, string errorMsg, ErrorHandler handler)
        {
            RadeApplication radeApp;
            IMAResult result = ImaInterop.RadeApp.ReadRadeOnlyApplicationByBrowserName(obrotroApp.BrowserName, false, out radeApp);
            if (!handler.CheckImaError(result, errorMsg, "ReadRadeOnlyApplicationByBrowserName", obrotroApp))
            {
                return false;
            }
            AppConverter.SetRadeApp(obrotroApp, radeApp);

            return true;
        }

        /// <summary>
        /// Removes the Application from the farm.
        /// </summary>
        /// <param name="name">
        /// Application BrowserName
        /// </param>
        private bool RemoveApp(string name)
        {
            ImaCommonAppDetailsV1 commonApp = AppConverter.GetCommonApp(name, this.Handler);
            if (commonApp == null)
            {
                return false;
            }

            string apName = commonApp.App.BrowserName;
            ulong apId = commonApp.App.ApplicationId;
            // The type is taken from the stored app, not from input, so the delete goes to the
            // subsystem that owns it.
            ApplicationType apType = AppConverter.ToAppType(commonApp.App);
            string msg = LocalizedStrings.ErrorRemovingApp(apName);

            switch (apType)
            {
                case ApplicationType.Content:
                    return this.Handler.CheckImaError(
                        ImaInterop.Content.DeleteApplication(apId),
                        msg, "Content.DeleteApplication", name);

                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    return this.Handler.CheckImaError(
                        ImaInterop.MFApp.DeleteApplication(apId),
                        msg, "MFApp.DeleteApplication", name);

                case ApplicationType.StreamedToClient:
                    return this.Handler.CheckImaError(
                        ImaInterop.RadeApp.DeleteApplication(apId),
                        msg, "RadeApp.DeleteApplication", name);

                // Combined apps are removed in order: installed part, then lookup of the streamed
                // UID by name, then the streamed part. A failure part-way stops the chain and can
                // leave the streamed part behind.
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    ulong radeUid;
                    return
                        this.Handler.CheckImaError(
                            ImaInterop.MFApp.DeleteApplication(apId),
                            msg, "MFApp.DeleteApplication", name) &&
                        this.Handler.CheckImaError(
                            ImaInterop.RadeApp.GetUidByBrowserName(apName, out radeUid),
                            msg, "RadeApp.GetUidByBrowserName", name) &&
                        this.Handler.CheckImaError(
                            ImaInterop.RadeApp.DeleteRadeOnlyApplication(radeUid),
                            msg, "RadeApp.DeleteRadeOnlyApplication", name);

                // Unknown types are not removed and count as a failure, but no error is added
                // here.
                default:
                    break;
            }

            return false;
        }
        #endregion

        #region SetApp

        /// <summary>
        /// Reads the specified app from IMA.  If the app does not exist, only the new properties are set.
        /// </summary>
        /// <param name="input">
        /// Command input.
        /// </param>
        /// <param name="isNewApp">
        /// This determines if this is new app or setting update to existing app.
        /// </param>
        private static string SetApp(string name, AppTaskParams input, bool isNewApp, TraceModelBase model)
        {
            if (null == input || null == input.AppTemplate)
            {
                throw new ArgumentNullException("input");
            }

            XAApplication obrotroApp = input.AppTemplate;
            ulong appUid = 0;

            // New apps take their type from the template; existing apps take it from the stored
            // app, and the template type is ignored.
            ApplicationType appType = obrotroApp.ApplicationType ?? ApplicationType.Unknown;
            ImaCommonAppDetailsV1 commonApp; // must be able to get these to assign FTU
            if (!isNewApp)
            {
                commonApp = AppConverter.GetCommonApp(name, model.Handler);
                if (commonApp == null)
                {
                    // An existing app that cannot be found produces no output; the error is
                    // already recorded.
                    return null;
                }
                appUid = commonApp.App.ApplicationId;
                appType = AppConverter.ToAppType(commonApp.App);
            }

            string appProtocol = AppConverter.GetAppProtocolByType(appType);
            string theServerApp = null;

            switch (appType)
            {
                case ApplicationType.Content:
                    theServerApp = WriteContentApp(input, appUid, name, isNewApp, input.Force, model.Handler);
                    break;

                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    theServerApp = WriteServerInstalledApp(input, appUid, name, appProtocol, isNewApp, input.Force, model);
                    break;

                case ApplicationType.StreamedToClient:
                    theServerApp = WriteRadeApp(input, appUid, name, appProtocol, isNewApp, input.Force, model);
                    break;

                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    theServerApp = WriteRadeAndIcaApp(input, appUid, name, appProtocol, isNewApp, input.Force, model);
                    break;

                default:
                    // Types such as Unknown cannot be written; an error is recorded and null is
                    // returned.
                    model.Handler.AddError(LocalizedStrings.InvalidOperationForAppType, "SetApp", IMAResult.Failure, obrotroApp.BrowserName);
                    break;
            }
            return theServerApp;
        }

        /// <summary>
        /// Writes an installed app.
        /// </summary>
        /// <param name="input">CmdLet input.</param>
        /// <param name="uid">UID of app.</param>
        /// <param name="name">BrowserName.</param>
        /// <param name="protocol">Protocol name.</param>
        /// <param name="isNewApp">True if this is a new app.</param>
        /// <param name="force">Whether to force deletion.</param>
        internal static string WriteServerInstalledApp(AppTaskParams input, ulong uid, string name, string protocol, bool isNewApp, bool force, TraceModelBase model)
        {
            // The error count is saved so that only errors added during this call abort the write,
            // not errors from earlier apps.
            int errCountOrig = model.Handler.Errors.Count();
            // write installed data
            LocalTrace.TraceInformation(LocalizedStrings.WritingInstalledData);

            XAApplication obrotroApp = input.AppTemplate;
            ulong commonAppUid = 0;
            string serverApp = null; // if new

            MFAppDetailsV6 theMFApp;
            if (!AppConverter.ToMFApp(input, uid, force, model, out theMFApp))
            {
                return null;
            }
            if (isNewApp)
            {
                AppConverter.SetDefaultsForNewApp(input, theMFApp, model.Handler);
            }
            ulong[] fileTypeUids = GetFileTypeUids(input, model);
            // Stops before writing when conversion or file type lookup added an error, so a
            // half-built app is never saved.
            if (model.Handler.Errors.Count() > errCountOrig)
            {
                return null;
            }
            // The command line only gets the association argument when file types are actually
            // being assigned.
            if (fileTypeUids != null && fileTypeUids.Length > 0)
            {
                AppendFtaArgument(theMFApp);
            }

            // Passing !force makes a forced write skip the server check the flag controls; file
            // types are associated only when the write succeeds.
            IMAResult result = ImaInterop.MFApp.WriteApplicationV7(uid, !force, protocol, true, theMFApp, out commonAppUid, out serverApp);
            if (model.Handler.CheckImaError(result, LocalizedStrings.ErrorWritingApp(name), "WriteApp", obrotroApp))
            {
                FileTypeModel.WriteFileTypes(commonAppUid, fileTypeUids, name, model.Handler);
            }

            return serverApp;
        }

        private static ulong[] GetFileTypeUids(AppTaskParams input, TraceModelBase model)
        {
            // A null FileTypes means leave associations alone; an empty array goes to the
            // converter and gives an empty set of UIDs.
            if (input.FileTypes == null)
            {
                return null;
            }

            return MiscConverter.GetFileTypeUids(input.FileTypes, model.Handler);
        }

        /// <summary>
        /// Writes a content app.
        /// </summary>
        /// <param name="input">CmdLet input.</param>
        /// <param name="uid">UID of app.</param>
        /// <param name="name">BrowserName.</param>
        /// <param name="isNewApp">True if this is a new app.</param>
        /// <param name="force">Whether to force deletion.</param>
        /// <param name="handler">Error handler.</param>
        internal static string WriteContentApp(AppTaskParams input, ulong uid, string name, bool isNewApp, bool force, ErrorHandler handler)
        {
            LocalTrace.TraceInformation(LocalizedStrings.WritingContentData);
            XAApplication obrotroApp = input.AppTemplate;
            ulong commonAppUid = 0;
            string serverApp = null; // if new

            ImaContentDataObject4 theContentApp;
            if (!AppConverter.ToContentApp(input, uid, force, handler, out theContentApp))
            {
                return null;
            }
            if (isNewApp)
            {
                AppConverter.SetDefaultsForNewApp(input, theContentApp, handler);
            }

            // The result of the write is only logged; serverApp stays null when the call fails.
            handler.CheckImaError(
                ImaInterop.Content.WriteApplication4(uid, !force, theContentApp, out commonAppUid, out serverApp),
                LocalizedStrings.ErrorWritingApp(name), "WriteApplication4", obrotroApp);

            return serverApp;
        }

        /// <summary>
        /// Writes a streamed app.
        /// </summary>
        /// <param name="input">CmdLet input.</param>
        /// <param name="uid">UID of app.</param>
        /// <param name="name">BrowserName.</param>
        /// <param name="isNewApp">True if this is a new app.</param>
        /// <param name="force">Whether to force deletion.</param>
        internal static string WriteRadeApp(AppTaskParams input, ulong uid, string name, string protocol, bool isNewApp, bool force, TraceModelBase model)
        {
            int errCountOrig = model.Handler.Errors.Count();
            // write streaming data, now that it is known
            LocalTrace.TraceInformation(LocalizedStrings.WritingStreamedData);
            XAApplication obrotroApp = input.AppTemplate;
            ulong commonAppUid = 0;
            string commandLine = null; // if new

            ImaCommonAppDetailsV1 newDef;
            RadeApplication newApp;
            if (!AppConverter.ToRadeApplication(input, uid, protocol, force, out newDef, out newApp, model.Handler))
            {
                return null;
            }
            if (isNewApp)
            {
                AppConverter.SetDefaultsForNewApp(input, newDef, newApp, null, model.Handler);
            }
            ulong[] fileTypeUids = GetFileTypeUids(input, model);
            if (model.Handler.Errors.Count() > errCountOrig)
            {
                return null;
            }
            if (fileTypeUids != null && fileTypeUids.Length > 0)
            {
                AppendFtaArgument(newApp);
            }

            // Unlike the installed path, file types below are written even if this write fails,
            // and then commonAppUid may still be 0.
            IMAResult result = ImaInterop.RadeApp.WriteApplicationV1(newDef, newApp, uid, false, out commonAppUid, out commandLine);
            model.Handler.CheckImaError(result,
                LocalizedStrings.ErrorWritingApp(name), "WriteRadeApp", obrotroApp);

            if (obrotroApp.ProfileLocation != null)
            {
                // The profile's file types are brought up to date with the requested ones, as
                // validation required them to be present in the profile.
                XAFileType[] fileTypesInProfile = MiscConverter.GetFileTypesFromProfile(obrotroApp.ProfileLocation, null, force, model.Handler).ToArray();
                FileTypeModel.UpdateProfileFileTypes(fileTypesInProfile, input.FileTypes, model.Handler);
            }
            FileTypeModel.WriteFileTypes(commonAppUid, fileTypeUids, name, model.Handler);

            return commandLine;
        }

        private static void AppendFtaArgument(RadeApplication radeApp)
        {
            // A null parameter string becomes just %*, with no leading space.
            if (radeApp.CommandLineParameters == null)
            {
                radeApp.CommandLineParameters = AppModel.s_ftaArgAppendRade.Trim();
            }
            else if (!radeApp.CommandLineParameters.Contains(AppModel.s_ftaArgLookup))
            {
                radeApp.CommandLineParameters += AppModel.s_ftaArgAppendRade;
            }
        }

        /// <summary>
        /// Writes an installed and streamed app.
        /// </summary>
        /// <param name="input">CmdLet input.</param>
        /// <param name="mfAppId">UID of app.</param>
        /// <param name="name">BrowserName.</param>
        /// <param name="isNewApp">True if this is a new app.</param>
        /// <param name="force">Whether to force deletion.</param>
        internal static string WriteRadeAndIcaApp(AppTaskParams input, ulong mfAppId, string name, string protocol, bool isNewApp, bool force, TraceModelBase model)
        {
            int errCountOrig = model.Handler.Errors.Count();

            XAApplication obrotroApp = input.AppTemplate;
            string commandLine = null; // if new

            MFAppDetailsV6 theMFApp;
            if (!AppConverter.ToMFApp(input, mfAppId, force, model, out theMFApp))
            {
                return null;
            }
            if (isNewApp)
            {
                AppConverter.SetDefaultsForNewApp(input, theMFApp, model.Handler);
            }
            ulong[] fileTypeUids = GetFileTypeUids(input, model);
            if (model.Handler.Errors.Count() > errCountOrig)
            {
                return null;
            }

            // dummyUid only carries the common app UID between calls; its first value is not used.
            ulong dummyUid = 0;
            ulong radeAppId = 0;
            if (isNewApp)
            {
                // A new app must not use a browser name that already exists.
                if (!ImaInterop.ComApp.BrowserNameToApplicationIdV2(name, false, out dummyUid).IsError)
                {
                    // An explicit IMA error code is recorded because the lookup that found the
                    // duplicate itself succeeded.
                    model.Handler.AddError(LocalizedStrings.ErrorWritingApp(name), "WriteRadeAndIcaApp", new IMAResult(unchecked((int)0x800D0002)), name);
                    return null;
                }
            }
            else
            {
                // This checks that the existing app can still be read before anything changes; the
                // UID found is not used afterwards.
                if (!model.Handler.CheckImaError(
                    ImaInterop.ComApp.GetCommonAppUidByAppId(mfAppId, false, out dummyUid),
                    LocalizedStrings.ErrorReadingApp(name),
                    "RadeApp.GetUidByBrowserName",
                    name))
                {
                    return null;
                }

                // The name can be a UID string in place of a browser name; it is then used
                // directly as the streamed app UID.
                if (CommandsService.IsId(name))
                {
                    radeAppId = ImaUtil.UidStringToUInt64(name);
                }
                else if (!model.Handler.CheckImaError(
                    ImaInterop.RadeApp.GetUidByBrowserName(name, out radeAppId),
                    LocalizedStrings.ErrorReadingApp(name),
                    "RadeApp.GetUidByBrowserName",
                    name))
                {
                    return null;
                }
            }
            RadeApplication theRadeApp;
            // For a new app radeAppId stays 0, which makes the converter build a new streamed
            // record.
            if (!AppConverter.ToRadeApplication(obrotroApp, radeAppId, model.Handler, out theRadeApp))
            {
                return null;
            }
            if (isNewApp)
            {
                AppConverter.SetDefaultsForNewApp(input, null, theRadeApp, theMFApp, model.Handler);
            }
            // Checked again because the streamed conversion and its defaults can add errors after
            // the first check.
            if (model.Handler.Errors.Count() > errCountOrig)
            {
                return null;
            }

            // write installed data
            LocalTrace.TraceInformation(LocalizedStrings.WritingInstalledData);
            if (fileTypeUids != null && fileTypeUids.Length > 0)
            {
                AppendFtaArgument(theMFApp);
            }

            // The installed part is written first; mfAppId is replaced by the UID the call
            // returns, so the lines after this refer to the written app.
            if (!model.Handler.CheckImaError(
                ImaInterop.MFApp.WriteApplicationV7(mfAppId, !force, protocol, false, theMFApp, out mfAppId, out commandLine),
                LocalizedStrings.ErrorWritingApp(name),
                "MFApp.WriteApplicationV7",
                name))
            {
                return null;
            }

            // We fail if we can't read the app because we can't get the UID.
            if (!model.Handler.CheckImaError(
                ImaInterop.ComApp.GetCommonAppUidByAppId(mfAppId, false, out dummyUid),
                LocalizedStrings.ErrorReadingApp(name),
                "RadeApp.GetUidByBrowserName",
                name))
            {
                return null;
            }

            // write streaming data, now that it is known
            LocalTrace.TraceInformation(LocalizedStrings.WritingStreamedData);
            theRadeApp.CommonAppUid = dummyUid;
            // The command line returned by the installed write is stored as the streamed record's
            // BrowserName, which ties the two halves together.
            theRadeApp.BrowserName = commandLine;
            string unusedServerApp;

            // If this write fails the installed part is already saved; nothing is undone.
            if (!model.Handler.CheckImaError(
                ImaInterop.RadeApp.WriteRadeOnlyApplicationDetails(radeAppId, protocol, true, theRadeApp, out radeAppId, out unusedServerApp),
                LocalizedStrings.ErrorWritingApp(name),
                "RadeApp.WriteRadeOnlyApplicationDetails",
                name))
            {
                return null;
            }

            if (obrotroApp.ProfileLocation != null)
            {
                FileTypeModel.UpdateProfileFileTypes(
                    MiscConverter.GetFileTypesFromProfile(obrotroApp.ProfileLocation, null, force, model.Handler),
                    input.FileTypes, 
                    model.Handler);
            }
            FileTypeModel.WriteFileTypes(mfAppId, fileTypeUids, name, model.Handler);

            return commandLine;
        }

        /// <summary>
        /// Has the app look for file type association from repository.
        /// </summary>
        private static void AppendFtaArgument(MFAppDetailsV6 mfApp)
        {
            // DefaultInitialProgram must not be null here; Contains would throw.
            if (!mfApp.App5.DefaultInitialProgram.Contains(AppModel.s_ftaArgLookup))
            {
                mfApp.App5.DefaultInitialProgram += AppModel.s_ftaArgAppend;
            }
        }

        /// <summary>
        /// Validates fileTypes against the ProfileLocation and ExecutableLocation.
        /// </summary>
        /// <param name="input">Command input with the file types and the XAApplication template.</param>
        /// <param name="model">Tracemodel.</param>
        /// <returns>False if file types are invalid.</returns>
        internal static bool ValidateFileTypes(AppTaskParams input, TraceModelBase model)
        {
            // Nothing needs checking when no file types are given, and Force skips validation
            // completely.
            if (input.FileTypes == null || input.FileTypes.Length == 0 || input.Force)
            {
                return true;
            }

            XAApplication obrotroApp = input.AppTemplate;
            // Union of filetypes from executable and profile location (if any) must
            // contain all the input file types with matching name/id
            // Get the profile filetype names, if any
            if (obrotroApp.ProfileLocation != null)
            {
                XAFileType[] profileFileTypes = MiscConverter.GetFileTypesFromProfile(obrotroApp.ProfileLocation, null, input.Force, model.Handler).ToArray();
                string[] profileFileTypeNames = profileFileTypes.Select(ft => ft.FileTypeName).ToArray();
                foreach (var inputFileType in input.FileTypes)
                {
                    // Each requested file type must appear in the profile by name; the first one
                    // missing fails the whole command.
                    if (!profileFileTypeNames.Contains(inputFileType.FileTypeName))
                    {
                        model.Handler.AddError(LocalizedStrings.BadFileTypeForStreamingApp, "BadFileTypeForApp", IMAResult.InvalidArgument, null);
                        return false;
                    }
                }
            }
            // Get executable and the types for that executable, if any
            if (obrotroApp.CommandLineExecutable != null)
            {
                // Only the executable's file name is used for the lookup, so the directory part of
                // the path is ignored.
                string executable = Path.GetFileName(IconConverter.ExtractExecutable(obrotroApp.CommandLineExecutable));
                ImaFileType[] exeFileTypes;
                if (model.Handler.CheckImaError(
                        ImaInterop.ComApp.GetFileTypesByExecutable(executable, false, out exeFileTypes),
                        LocalizedStrings.ErrorReadingFileTypesForLocation(executable),
                        "GetFileTypesByProgramLocation", executable))
                {
                    // for each type in filetypes, ensure that name or id match one of exe filetypes
                    foreach (var inputFileType in input.FileTypes)
                    {
                        var ft = inputFileType;
                        // A requested type matches an executable type by name or by UID; the ID
                        // string is parsed again for each candidate type.
                        var inputFtExistsInIma =
                            exeFileTypes.Where(f => f.Name == ft.FileTypeName || f.FileTypeUid == ImaUtil.UidStringToUInt64(ft.FileTypeId)).
                            Select(f => ft);

                        bool inputFtExistsInImaResult = inputFtExistsInIma.Any();
                        if (!inputFtExistsInImaResult)
                        {
                            model.Handler.AddError(LocalizedStrings.BadFileTypeForInstalledApp, "BadFileTypeForApp", IMAResult.InvalidArgument, null);
                            return false;
                        }
                    }
                }
                else
                {
                    // When the executable's types cannot be read the command fails, even though
                    // that error is already recorded.
                    model.Handler.AddError(LocalizedStrings.BadFileTypeForInstalledApp, "BadFileTypeForApp", IMAResult.InvalidArgument, null);
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}

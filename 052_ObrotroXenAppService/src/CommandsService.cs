/*
 * Exposes the farm administration tasks as one WCF service class whose public operations run under
 * the caller's impersonated identity. Almost every operation rejects a null input, builds a model
 * named after the operation, passes it fields of the input and returns that model's result object
 * before disposing it. Reads with several parameter sets use a private dispatcher keyed on
 * ParameterSetName, and most dispatchers throw through UnexpectedParameterSet when no case
 * matches. Duplicate operations first rename the template through a GenerateNewName overload, then
 * create the copy through the same path as a new item. The class keeps no per-instance state: the
 * only field is a static, read-only-in-practice ID regex.
 */
using System;
using System.Linq;
using Obrotro.XenApp.Commands;


using System.Management.Automation;
using System.Text.RegularExpressions;

using System.ServiceModel;

using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// One class implements all fifteen task interfaces, so one service instance answers every
    /// area. Where two interfaces declare the same member, the public method serves one and an
    /// explicit implementation below serves the other, so a caller's result depends on which
    /// interface type it holds.
    /// </summary>
    public class CommandsService : IAppTasks, IAccountTasks, IAdministratorTasks, IConfigLogTasks, IPolicyTasks, ISessionTasks, IStreamingTasks, IWorkerGroupTasks, IFileTypeTasks, ILoadEvaluatorTasks, IPrinterTasks, IZoneTasks, IFolderTasks, IFarmTasks, IServerTasks
    {
        #region Support Functions
        
        /// <summary>
        /// Returns true only when ImaInterop.ImaSystem exists and its own IsImaNetInitialized call
        /// reports IMAResult.Success. A null system object, any other result code, or any exception
        /// gives false, so callers can poll this check without wrapping it in their own try/catch.
        /// </summary>
        public static bool IsImaNetInitialized()
        {
            // The try also covers the read of ImaInterop.ImaSystem itself, so a failure while
            // fetching the system object is turned into false rather than escaping to the caller.
            try
            {
                if (ImaInterop.ImaSystem == null) {
                    // sometimes IM is stopped but the ImaSystem object still exists, so double-check if it is really stopped
                    return false;
                }
                // Any result code other than IMAResult.Success counts as not initialized; there is
                // no separate handling of warnings or partial states.
                return (ImaInterop.ImaSystem.IsImaNetInitialized() == IMAResult.Success);
            }
            catch (System.Exception ex)
            {
                // if there is exception, then it is likely that the service was removed or stopped
                LocalTrace.TraceError(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                // The trace above prefers the inner exception's message when one exists, since the
                // outer exception may only wrap it; the method never rethrows.
                return false;
            }
        }

        /// <summary>
        /// Returns a zone master's name only when the local host's record passes the ranking test
        /// below; every other path returns null, including an absent IMA system, a failed host or
        /// master lookup, and any exception. Callers must therefore treat null as "no answer from
        /// this host" and handle it themselves.
        /// </summary>
        public static string IfWorkerGetZoneMaster()
        {
            try
            {
                // Checked before GetHost so the host lookup is never made on a null system object;
                // this case is traced as information, not as an error.
                if (ImaInterop.ImaSystem == null)
                {
                    LocalTrace.TraceInformation("IMA is not intialized");
                    return(null);
                }

                // If the local host is worker-only, we should get zone master from here instead of picking from Masters cache in a remote host
                // We do this because the local Worker-only host will be the first host to receive the new zone master record, not any other host
                HostRecord localHostDetails;
                // The local host is looked up by Environment.MachineName; the out record is read
                // only after IsError has been checked, so a failed lookup never touches its
                // fields.
                if (ImaInterop.ImaSystem.GetHost(Environment.MachineName, out localHostDetails).IsError)
                {
                    LocalTrace.TraceError("Error getting host record");
                    return(null);
                }

                // Only a MasterRanking of exactly 100 lets the method go on; any other ranking
                // returns null with an information trace rather than an error trace.
                if (localHostDetails.MasterRanking != 100)
                {
                    LocalTrace.TraceInformation("Local host is not in worker only mode");
                    return (null);
                }

                // Declared just before use because the out argument below fills it; the value is
                // only trusted once IsError is false.
                string masterName;
                // The zone name comes from the local host's own record, so the master query
                // targets the zone this host belongs to and not any other zone.
                if (ImaInterop.Runtime.AdminToolQueryMaster(localHostDetails.ZoneName, out masterName).IsError)
                {
                    LocalTrace.TraceError("Error getting zone master");
                    return(null);
                }
                // On success the name is traced at information level and returned unchanged, so a
                // non-null result always comes from AdminToolQueryMaster.
                LocalTrace.TraceInformation("Zone master is " + masterName);
                return(masterName);
            }
            catch (System.Exception ex)
            {
                // if there is exception, then it is likely OK to ignore this step
                LocalTrace.TraceError(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                // Any exception along the way ends in the same null result as a plain lookup
                // failure, so callers cannot tell the two apart.
                return(null);
            }
        }

        #endregion

        #region Common

        /// <summary>
        /// Throws an ArgumentException whose localized message carries the unmatched
        /// ParameterSetName. It returns void so that it can sit in a switch default; the break
        /// after each call never runs.
        /// </summary>
        internal static void UnexpectedParameterSet(TaskParams input)
        {
            throw new ArgumentException(LocalizedStrings.UnexpectedParameterSet(input.ParameterSetName));
        }

        /// <summary>
        /// A null array counts as a wildcard, which makes the callers enumerate the whole farm; an
        /// empty array returns false because the loop has nothing to scan. Example: {"Word","Ex*"}
        /// returns true on its second element, while {"Word"} returns false.
        /// </summary>
        internal static bool IsWildcard(string[] values)
        {
            if (values == null) return true;
            foreach (string value in values)
            {
                // One element with wildcard characters such as * or ? is enough to make the whole
                // set a wildcard query, even when the other elements are plain names.
                if (WildcardPattern.ContainsWildcardCharacters(value)) return true;
            }
            return false;
        }

        /// <summary>
        /// Passes everything when the pattern list is null or empty; otherwise returns true on the
        /// first pattern that matches any of the values, case-insensitively. Example: wildcards
        /// {"calc*"} with values {"Notepad","Calculator"} returns true on "Calculator"; any
        /// non-empty pattern list with no values returns false.
        /// </summary>
        internal static bool FilterStrings(string[] wildcards, params string[] values)
        {
            if (wildcards == null || wildcards.Length == 0)
            {
                return true;
            }
            else
            {
                foreach (string pattern in wildcards)
                {
                    // A fresh WildcardPattern is built for each pattern on each call; IgnoreCase
                    // lets "NOTE*" match "notepad".
                    WildcardPattern wc = new WildcardPattern(pattern, WildcardOptions.IgnoreCase);
                    foreach (string value in values)
                    {
                        // Returning on the first match means later patterns and values are not
                        // examined, so the order of either list does not change the result, only
                        // the amount of work.
                        if (wc.IsMatch(value)) return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Null or empty text is never an ID; anything else must match idPattern exactly, from
        /// start to end.
        /// </summary>
        internal static bool IsId(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            return idPattern.IsMatch(name);
        }

        /// <summary>
        /// Only the first element decides: {"1A2B-3C4D-5E6F7A8B","Word"} counts as IDs, while
        /// {"Word","1A2B-3C4D-5E6F7A8B"} does not. A null or empty array returns false.
        /// </summary>
        internal static bool IsId(string[] names)
        {
            if (names == null || names.Length == 0) return false;
            return IsId(names[0]);
        }

        /// <summary>
        /// Anchored pattern of three hex groups of 4, 4 and 8 characters joined by hyphens;
        /// IgnoreCase makes a–f valid too. Example: "1a2b-3C4D-0000ffff" matches, "1A2B-3C4D-5E6F"
        /// fails because its last group is too short. The static field is built once and shared by
        /// every call.
        /// </summary>
        static Regex idPattern = new Regex(@"^([0-9]|[A-F]){4}-([0-9]|[A-F]){4}-([0-9]|[A-F]){8}$", RegexOptions.IgnoreCase);
        #endregion

        #region App

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAppResults GetApp(GetAppParams input)
        {
            // ParameterSetName is required because it both names the model and picks the
            // dispatcher branch; a missing one is reported as ArgumentNullException before the
            // dispatcher's UnexpectedParameterSet could be reached.
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // The model's label is the operation name joined with the set name, for example
            // "GetApp" + "ByName" gives "GetAppByName".
            using (AppModel model = new AppModel("GetApp" + input.ParameterSetName))
            {
                GetApps(model, input);
                // The result is read inside the using block, so it is taken from the model before
                // Dispose runs.
                return model.GetAppResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAppIconResults GetAppIcon(GetAppParams input)
        {
            // Only the input itself is checked; a null Name is passed on to the model as it
            // stands.
            if (input == null) throw new ArgumentNullException("input");
            using (AppIconModel model = new AppIconModel("GetAppIcon"))
            {
                // Only Name is used from GetAppParams; the other fields of the parameter object
                // are ignored by this operation.
                model.GetAppIcons(input.Name);
                return model.GetAppIconResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAppReportResults GetAppReport(GetAppParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (AppReportModel model = new AppReportModel("GetAppReport"))
            {
                // Like GetAppIcon, the report is driven solely by the Name field of the shared
                // GetAppParams type.
                model.GetAppReports(input.Name);
                return model.GetAppReportResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveApp(AppTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (AppModel model = new AppModel("RemoveApp"))
            {
                // Apps is not checked here, unlike SetApp, so whatever list the caller sent, null
                // included, reaches RemoveApps unchanged.
                model.RemoveApps(input.Apps);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetApp(AppTaskParams input)
        {
            // Updating needs both the names of the apps to change and the template holding the
            // values to apply, so either one missing is rejected up front.
            if (input == null || input.Apps == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            // false selects the update path in AppModel.SetApps; NewApp and DuplicateApp share the
            // same helper with true.
            return ProcessApp("SetApp", input, false);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewApp(AppTaskParams input)
        {
            // Creating needs only a template; Apps may be null here, unlike SetApp.
            if (input == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            return ProcessApp("NewApp", input, true);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddAppAccount(AppTaskParams input)
        {
            // Adding accounts checks only Apps; Accounts and Force are passed on without a check
            // of their own.
            if (input == null || input.Apps == null) throw new ArgumentNullException("input");
            // true makes the account model add accounts; RemoveAppAccount uses the same helper
            // with false.
            return ProcessAppAccount("AddAppAccount", input, true);
        }

        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAppAccount(AppTaskParams input)
        {
            // Removal requires AppTemplate as well as Apps, a stricter check than AddAppAccount
            // makes.
            if (input == null || input.Apps == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            return ProcessAppAccount("RemoveAppAccount", input, false);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddAppFileType(AppTaskParams input)
        {
            // Both the target apps and the file types to attach are required before any model is
            // built.
            if (input == null || input.Apps == null || input.FileTypes == null) throw new ArgumentNullException("input");
            // Add and remove share ProcessAppFileType; only the message and the direction flag
            // differ.
            return ProcessAppFileType("AddAppFileType", input, true);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAppFileType(AppTaskParams input)
        {
            if (input == null || input.Apps == null || input.FileTypes == null) throw new ArgumentNullException("input");
            return ProcessAppFileType("RemoveAppFileType", input, false);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddAppServer(AppTaskParams input)
        {
            // Requires the app names and a template, then hands the server and worker-group names
            // to ProcessAppServer.
            if (input == null || input.Apps == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            return ProcessAppServer("AddAppServer", input, true);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAppServer(AppTaskParams input)
        {
            if (input == null || input.Apps == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            // Same check and helper as AddAppServer, with false selecting removal.
            return ProcessAppServer("RemoveAppServer", input, false);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults DuplicateApp(AppTaskParams input)
        {
            // Apps is not required because it is overwritten below with the template's generated
            // name.
            if (input == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            // GenerateNewName changes input.AppTemplate in place, setting a free DisplayName and
            // emptying BrowserName, so the template the caller sent is modified.
            TaskResults results = GenerateNewName(input.AppTemplate, input.NewNamePrefix);
            // Any error item recorded while finding the folder or listing its apps stops the
            // duplicate before anything is created, and those naming results are returned instead.
            if (results.ErrorItems.Length > 0) return results;
            // A duplicate goes through the same path as a new application, using the template that
            // was just renamed, and under its new name.
            input.Apps = new string[] { input.AppTemplate.DisplayName };
            return ProcessApp("DuplicateApp", input, true);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetIcaFileResults GetIcaFile(GetIcaFileParams input)
        {
            // The app to build the ICA file for is mandatory; the remaining fields are converted
            // below.
            if (input == null || input.App == null) throw new ArgumentNullException("input");
            using (IcaFileModel model = new IcaFileModel("GetIcaFile"))
            {
                // The parameter object converts itself into the MFAppIcaFile record that the model
                // needs alongside the app.
                MFAppIcaFile info = input.ToMFAppIcaFile();
                model.GetIcaFile(input.App, info);
                return model.GetIcaFileResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddAppWorkerGroup(AppTaskParams input)
        {
            if (input == null || input.Apps == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            // Worker-group binding goes through the same ProcessAppServer as server binding; the
            // model receives both server and worker-group names, and only the message string tells
            // the two operations apart.
            return ProcessAppServer("AddAppWorkerGroup", input, true);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAppWorkerGroup(AppTaskParams input)
        {
            if (input == null || input.Apps == null || input.AppTemplate == null) throw new ArgumentNullException("input");
            // Removal of worker groups mirrors AddAppWorkerGroup with false, using the same checks
            // and helper.
            return ProcessAppServer("RemoveAppWorkerGroup", input, false);
        }

        /// <summary>
        /// Shared by SetApp, NewApp and DuplicateApp: one model per call, with isNewApp choosing
        /// between creating apps and updating existing ones inside SetApps. The message becomes the
        /// model's label.
        /// </summary>
        private static TaskResults ProcessApp(string message, AppTaskParams input, bool isNewApp)
        {
            using (AppModel model = new AppModel(message))
            {
                model.SetApps(input, isNewApp);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// The direction flag goes to the model's constructor rather than to the method, so each
        /// model instance is fixed to adding or to removing for its whole life.
        /// </summary>
        private static TaskResults ProcessAppAccount(string message, AppTaskParams input, bool isAddTask)
        {
            using (AppAccountModel model = new AppAccountModel(message, isAddTask))
            {
                // Force is passed through with the app and account lists; the model decides what
                // it overrides.
                model.SetAppAccounts(input.Apps, input.Accounts, input.Force);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Unlike the other helpers, the whole input object is handed to the model, which reads the
        /// apps and file types itself.
        /// </summary>
        private static TaskResults ProcessAppFileType(string message, AppTaskParams input, bool isAddTask)
        {
            using (AppFileTypeModel model = new AppFileTypeModel(message, isAddTask))
            {
                model.SetAppFileTypes(input);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Used for both server and worker-group binding; isAddTask fixes the direction on the
        /// model, and both name lists are passed on together.
        /// </summary>
        private static TaskResults ProcessAppServer(string message, AppTaskParams input, bool isAddTask)
        {
            using (AppServerModel model = new AppServerModel(message, isAddTask))
            {
                model.SetAppServers(input.Apps, input.ServerNames, input.WorkerGroupNames);
                return model.TaskResults;
            }
        }
        
        /// <summary>
        /// Picks the AppModel query by ParameterSetName. For ByName, a null list or any wildcard
        /// element enumerates the farm, while plain names are looked up directly. Example:
        /// {"Note*"} and null go to GetAppsByFarm, {"Notepad"} goes to GetAppsByName. An unknown
        /// set throws.
        /// </summary>
        private static void GetApps(AppModel model, GetAppParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByFolderPath":
                    model.GetAppsByFolder(input.FolderPath);
                    break;
                case "ByFileType":
                    model.GetAppsByFileType(input.FileTypeName);
                    break;
                case "ByLoadEvaluator":
                    model.GetAppsByLoadEvaluator(input.LoadEvaluatorName);
                    break;
                case "ByAccount":
                    model.GetAppsByAccount(input.Account);
                    break;
                case "ByServerName":
                    // The server case also passes the Session value, so a session can narrow the
                    // server query.
                    model.GetAppsByServer(input.Server, input.Session);
                    break;
                case "ByWorkerGroupName":
                    model.GetAppsByWorkerGroup(input.WorkerGroup);
                    break;
                case "ByObject":
                    model.GetAppsByObject(input.InputApp);
                    break;
                case "ByName":
                    // An empty, non-null Name array is not a wildcard and so takes the direct
                    // lookup branch with no names.
                    if (IsWildcard(input.Name))
                        model.GetAppsByFarm(input.Name);
                    else
                        model.GetAppsByName(input.Name);
                    break;
                default:
                    // Any set name not listed above ends here and throws ArgumentException, so a
                    // new parameter set needs its own case.
                    UnexpectedParameterSet(input);
                    break;
            }
        }

        /// <summary>
        /// Finds a display name that no app in the template's folder uses yet and writes it into
        /// the template. The name is tried unchanged first, then with "-1", "-2" and so on, with
        /// the optional prefix placed in front of the numbered forms. Errors go through the model's
        /// handler and come back in the returned TaskResults.
        /// </summary>
        private static TaskResults GenerateNewName(XAApplication app, string prefix)
        {
            string name = app.DisplayName;
            string folderPath = app.FolderPath;

            // This model is used only for its error handler and result collection; it never
            // enumerates apps itself.
            AppModel model = new AppModel("GenerateNewName");
            ////  this example shows exception handling can be implemented by application developer, instead of the Handler
            ulong folderUid = 0;
            // A null or empty folder path means the root folder, whose id is fetched directly; a
            // failure is recorded with an empty path in the message.
            if (string.IsNullOrEmpty(folderPath))
            {
                model.Handler.CheckImaError(ImaInterop.ComApp.GetRootFolderId(out folderUid), LocalizedStrings.CannotFindFolderPath(""), "GetRootFolderId", null);
            }
            else
            {
                // A non-empty path is resolved to its folder id, with the model's handler
                // collecting any error.
                folderUid = FolderConverter.GetAppFolderUid(folderPath, false, model.Handler);
            }
            // Zero means no folder was resolved; the method returns the results as they stand and
            // leaves the template's name unchanged.
            if (folderUid == 0) return model.TaskResults;
            ImaCommonAppDetails[] entries;
            // When listing the folder's apps fails, the handler records the error against the app
            // and returns false, so the method stops without renaming.
            if (!model.Handler.CheckImaError(ImaInterop.ComApp.EnumerateAppsForFolder(folderUid, false, out entries), LocalizedStrings.ErrorReadingAppsForFolder(folderPath), "EnumerateAppsForFolder", app)) return model.TaskResults;
            string newName = name;
            int counter = 1;
            // Names are compared with ==, which is ordinal and case-sensitive, so "word" does not
            // collide with "Word"; only apps in the same folder are checked.
            while (entries.Any(a => a.FriendlyName == newName))
            {
                // Example: name "Word" with "Word" and "Word-1" already present gives "Word-1"
                // (taken), then "Word-2" (free). With prefix "Copy" the candidates are
                // "Copy-Word-1", "Copy-Word-2". The prefix is only applied when the plain name is
                // taken, and InvariantCulture keeps the counter's digits independent of the
                // server's culture.
                newName = (string.IsNullOrEmpty(prefix)) ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}", name, counter++): string.Format(System.Globalization.CultureInfo.InvariantCulture, "{2}-{0}-{1}", name, counter++, prefix);
            }
            LocalTrace.TraceInformation(LocalizedStrings.DebugGeneratedNewName(newName));
            // Both fields are written on the caller's template object; BrowserName is emptied so
            // the copy does not carry the source's value.
            app.DisplayName = newName;
            app.BrowserName = string.Empty;
            return model.TaskResults;
        }
        #endregion

        #region Account

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAccountResults GetAccount(GetAccountParams input)
        {
            // ParameterSetName is required for the model label and the branch choice, as in the
            // other Get operations.
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            using (AccountModel model = new AccountModel("GetAccount" + input.ParameterSetName))
            {
                // The dispatcher fills the model; an unknown set throws before any result is read.
                GetAccounts(model, input);
                return model.GetAccountResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAccountAuthorityResults GetAccountAuthority(GetAccountAuthorityParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            using (AccountAuthorityModel model = new AccountAuthorityModel("GetAccountAuthority" + input.ParameterSetName))
            {
                // The dispatcher routes by set name; ByServerName uses a different model method
                // from ByName.
                GetAccountAuthoritiess(model, input);
                return model.GetAccountAuthorityResults;
            }
        }

        /// <summary>
        /// Picks the AccountModel query by set name. The account-authority search passes type,
        /// search path, paging values and credential; the name lookup passes only the display name
        /// and credential; the application lookup needs only the browser name.
        /// </summary>
        private static void GetAccounts(AccountModel model, GetAccountParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByAccountAuthority":
                    // StartAt and MaximumResults are passed straight through, so paging is applied
                    // by the model.
                    model.GetAccountsByAccountAuthority(input.AccountAuthority, input.AccountType, input.SearchPath, input.StartAt, input.MaximumResults, input.Credential);
                    break;
                case "ByName":
                    model.GetAccountsByName(input.DisplayName, input.Credential);
                    break;
                case "ByApplicationName":
                    model.GetAccountsByApp(input.BrowserName);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
            
        }

        /// <summary>
        /// Routes account-authority reads: ByName lists authorities by name, while ByServerName
        /// passes the server name, the ComputeHierarchy switch and the Name list together to the
        /// trusted-intersection query. An unknown set throws.
        /// </summary>
        private static void GetAccountAuthoritiess(AccountAuthorityModel model, GetAccountAuthorityParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByName":
                    model.GetAccountAuthoritiesByName(input.Name);
                    break;
                case "ByServerName":
                    model.WriteAccountAuthoritiesByTrustedIntersection(input.ServerName, input.ComputeHierarchy, input.Name);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }
        #endregion

        #region Administrator

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAdministratorResults GetAdministrator(GetAdministratorParams input)
        {
            // As for the other Get operations, the set name must be present before the model is
            // built.
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            using (AdministratorModel model = new AdministratorModel("GetAdministrator" + input.ParameterSetName))
            {
                GetAdministrators(model, input);
                return model.GetAdministratorResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetAdministrator(AdministratorTaskParams input)
        {
            // Updating administrators needs both the names and a template with the values to
            // apply.
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (AdministratorModel model = new AdministratorModel("SetAdministrator"))
            {
                // false marks an update; NewAdministrator calls the same model method with true.
                model.SetAdmins(input.Names, input.Template, false);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewAdministrator(AdministratorTaskParams input)
        {
            // Creation has the same requirements as SetAdministrator: names and a template.
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (AdministratorModel model = new AdministratorModel("NewAdministrator"))
            {
                model.SetAdmins(input.Names, input.Template, true);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAdministrator(AdministratorTaskParams input)
        {
            // Only the input is checked; Names is passed on as it stands.
            if (input == null) throw new ArgumentNullException("input");
            using (AdministratorModel model = new AdministratorModel("RemoveAdministrator"))
            {
                model.RemoveAdministrators(input.Names);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddAdministratorPrivilege(AdministratorPrivilegeParams input)
        {
            // The privilege lists are both optional, so only the input itself is checked.
            if (input == null) throw new ArgumentNullException("input");
            using (AdministratorModel model = new AdministratorModel("AddAdministratorPrivilege"))
            {
                // Farm privileges are applied first, then folder privileges; when both lists are
                // null nothing is changed and the results come back empty.
                if (input.FarmPrivileges != null)
                {
                    model.SetAdminPrivilege(input.Names, input.FarmPrivileges, true);
                }
                if (input.FolderPrivileges != null)
                {
                    // The folder overload also takes FolderPath, so folder privileges apply to
                    // that path only.
                    model.SetAdminPrivilege(input.Names, input.FolderPrivileges, input.FolderPath, true);
                }
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAdministratorPrivilege(AdministratorPrivilegeParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (AdministratorModel model = new AdministratorModel("RemoveAdministratorPrivilege"))
            {
                if (input.FarmPrivileges != null)
                {
                    // Removal applies the same two optional steps in the same order, with false
                    // selecting removal.
                    model.SetAdminPrivilege(input.Names, input.FarmPrivileges, false);
                }
                if (input.FolderPrivileges != null)
                {
                    model.SetAdminPrivilege(input.Names, input.FolderPrivileges, input.FolderPath, false);
                }
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Routes administrator reads by set name. ByCurrentAdmin reads no input field, while the
        /// others pass an input object, a name list or a folder path; an unknown set throws.
        /// </summary>
        private static void GetAdministrators(AdministratorModel model, GetAdministratorParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByObject":
                    model.EnumAdminsByObject(input.InputObject);
                    break;
                case "ByName":
                    model.EnumAdminsByName(input.Name);
                    break;
                case "ByFolderPath":
                    model.EnumAdminsByFolder(input.FolderPath);
                    break;
                case "ByCurrentAdmin":
                    model.GetCurrentAdmin();
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }
        #endregion

        #region ConfigurationLog

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetConfigurationLogResults GetConfigurationLog(GetConfigurationLogParams input)
        {
            // The input is neither checked nor read; the current configuration-log setting is
            // fetched regardless of what was sent.
            using (ConfigLogSettingModel model = new ConfigLogSettingModel("GetConfigurationLog"))
            {
                model.GetConfigurationLog();
                return model.GetConfigurationLogResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetConfigurationLog(SetConfigurationLogParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ConfigLogSettingModel model = new ConfigLogSettingModel("SetConfigurationLog"))
            {
                // The new setting travels with a credential; the model applies both.
                model.SetConfigurationLog(input.Setting, input.Credential);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults TestConfigurationLog(ConfigurationLogTaskParams input)
        {
            using (ConfigLogSettingModel model = new ConfigLogSettingModel("TestConfigurationLog"))
            {
                // Only input.Credential is read; the test's outcome comes back as task results
                // rather than a dedicated result type.
                model.TestConfigLog(input.Credential);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults ClearConfigurationLog(ConfigurationLogTaskParams input)
        {
            using (ConfigLogSettingModel model = new ConfigLogSettingModel("ClearConfigurationLog"))
            {
                // Clearing uses the same credential field as the test and reports through
                // TaskResults.
                model.ClearConfigLog(input.Credential);
                return model.TaskResults;
            }
        }

        #endregion

        #region Policy

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPolicyResults GetPolicy(GetPolicyParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // The policy label includes the set name, for example "GetPolicyByName".
            using (PolicyModel model = new PolicyModel("GetPolicy" + input.ParameterSetName))
            {
                GetPolicies(model, input);
                return model.GetPolicyResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemovePolicy(PolicyTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PolicyModel model = new PolicyModel("RemovePolicy"))
            {
                // Names is not checked here; it reaches RemovePolicies as sent.
                model.RemovePolicies(input.Names);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewPolicy(PolicyTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (PolicyModel model = new PolicyModel("NewPolicy"))
            {
                // true creates policies from the template; SetPolicy passes false to update them.
                model.SetPolicies(input.Names, input.Template, true);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetPolicy(PolicyTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (PolicyModel model = new PolicyModel("SetPolicy"))
            {
                // Update path of SetPolicies, with the same required names and template as
                // creation.
                model.SetPolicies(input.Names, input.Template, false);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPolicyFilterResults GetPolicyFilter(PolicyFilterTaskParams input)
        {
            // Filters are read for named policies, so a name list is required.
            if (input == null || input.Names == null) throw new ArgumentNullException("input");
            using (PolicyFilterModel model = new PolicyFilterModel("GetPolicyFilter"))
            {
                model.GetPolicyFilters(input.Names);
                return model.GetPolicyFilterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetPolicyFilter(PolicyFilterTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (PolicyFilterModel model = new PolicyFilterModel("SetPolicyFilter"))
            {
                // Each named policy's filters are set from the one template.
                model.SetPolicyFilters(input.Names, input.Template);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPolicyConfigurationResults GetPolicyConfiguration(PolicyConfigurationTaskParams input)
        {
            if (input == null || input.Names == null) throw new ArgumentNullException("input");
            using (PolicyConfigurationModel model = new PolicyConfigurationModel("GetPolicyConfiguration"))
            {
                // Configuration is read per named policy and returned as the configuration result
                // type.
                model.GetPolicyConfiguration(input.Names);
                return model.GetPolicyConfigurationResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetPolicyConfiguration(PolicyConfigurationTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (PolicyConfigurationModel model = new PolicyConfigurationModel("SetPolicyConfiguration"))
            {
                // Applies the template's configuration to each named policy.
                model.SetPolicyConfiguration(input.Names, input.Template);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public SearchPolicyResults SearchPolicy(SearchPolicyParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PolicySearchItemModel model = new PolicySearchItemModel("SearchPolicy"))
            {
                // The whole search input is handed to the model, which reads its own criteria from
                // it.
                model.SearchPolicies(input);
                return model.SearchPolicyResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPolicyConfigurationResults GetResultantPolicy(GetPolicyParams input)
        {
            // Requires Name and reuses the policy configuration model, so the resultant policy
            // comes back in the same result type as GetPolicyConfiguration.
            if (input == null || input.Name == null) throw new ArgumentNullException("input");
            using (PolicyConfigurationModel model = new PolicyConfigurationModel("GetResultantPolicy"))
            {
                model.GetResultantPolicy(input.Name);
                return model.GetPolicyConfigurationResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults DuplicatePolicy(PolicyTaskParams input)
        {
            if (input == null || input.Template == null) throw new ArgumentNullException("input");
            // The source name is captured before GenerateNewName renames the template, because the
            // duplicate needs both: the original name to copy from and the template carrying the
            // new name.
            string name = input.Template.PolicyName;
            // Example: with "Base" and "Base-1" present, the template becomes "Base-2" and
            // DuplicatePolicy receives ("Base", template named "Base-2").
            TaskResults results = GenerateNewName(input.Template);
            // Errors from enumerating the farm's policies stop the duplicate before anything is
            // created.
            if (results.ErrorItems.Length > 0) return results;
            using (PolicyModel model = new PolicyModel("DuplicatePolicy"))
            {
                model.DuplicatePolicy(name, input.Template);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Both sets call overloads of GetPolicies, chosen by the argument's type: an input object
        /// for ByObject, the name list for ByName. An unknown set throws.
        /// </summary>
        private static void GetPolicies(PolicyModel model, GetPolicyParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByObject":
                    model.GetPolicies(input.InputObject);
                    break;
                case "ByName":
                    model.GetPolicies(input.Name);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }

        /// <summary>
        /// Lists every policy in the farm and appends "-1", "-2" and so on to the template's name
        /// until it matches no policy exactly; there is no prefix option and the name is tried
        /// unchanged first. The template is renamed in place and the enumeration's results are
        /// returned.
        /// </summary>
        private static TaskResults GenerateNewName(XAPolicy policy)
        {
            string name = policy.PolicyName;

            PolicyModel model = new PolicyModel("GenerateNewName");
            // A null filter enumerates the whole farm, so the uniqueness check covers every
            // policy, not just one folder.
            model.GetPoliciesByFarm(null);
            string newName = name;
            int counter = 1;
            // Case-sensitive, ordinal comparison against the PolicyName of each enumerated item.
            while (model.Items.Any(a => a.PolicyName == newName))
            {
                newName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}", name, counter++);
            }
            LocalTrace.TraceInformation(LocalizedStrings.DebugGeneratedNewName(newName));
            policy.PolicyName = newName;
            return model.TaskResults;
        }
        #endregion

        #region Session

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetSessionResults GetSession(GetSessionParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // DataLevel is given to the model's constructor, so it governs every branch the
            // dispatcher takes.
            using (SessionModel model = new SessionModel("GetSession" + input.ParameterSetName, input.DataLevel))
            {
                GetSessions(model, input);
                return model.GetSessionResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults ConnectSession(ConnectSessionParams input)
        {
            // Both session ids are nullable; rejecting nulls here means the .Value reads below
            // cannot throw InvalidOperationException.
            if (input == null || input.SourceSessionId == null || input.TargetSessionId == null) throw new ArgumentNullException("input");
            using (SessionModel model = new SessionModel("ConnectSession"))
            {
                // The source and target ids, client name, credential and Wait flag are all passed
                // to one model call.
                model.ConnectSession(input.ServerName, input.SourceSessionId.Value, input.TargetSessionId.Value, input.ClientName, input.Credential, input.Wait);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults DisconnectSession(SessionTaskParams input)
        {
            if (input == null || input.Sessions == null) throw new ArgumentNullException("input");
            using (SessionModel model = new SessionModel("DisconnectSession"))
            {
                // Sessions must be present; each listed session is disconnected by the model,
                // which collects per-item outcomes in TaskResults.
                model.DisconnectSessions(input.Sessions);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults StopSession(SessionTaskParams input)
        {
            if (input == null || input.Sessions == null) throw new ArgumentNullException("input");
            using (SessionModel model = new SessionModel("StopSession"))
            {
                // Same pattern as DisconnectSession, ending the listed sessions instead.
                model.StopSessions(input.Sessions);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SendSessionMessage(SendSessionMessageParams input)
        {
            if (input == null || input.Sessions == null) throw new ArgumentNullException("input");
            using (SessionModel model = new SessionModel("SendSessionMessage"))
            {
                // Timeout is converted to uint for the model; title, body and icon are passed
                // unchanged.
                model.SendSessionMessage(input.Sessions, input.MessageTitle, input.MessageBody, input.MessageBoxIcon, (uint)input.Timeout);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetClientModuleResults GetClientModule(GetClientModuleParams input)
        {
            // At least one of ServerName or InputObject must be given, since the two sets read one
            // each.
            if (input == null || (input.ServerName == null && input.InputObject == null)) throw new ArgumentNullException("input");
            using (ClientModuleModel model = new ClientModuleModel("GetClientModule"))
            {
                // There is no default case here, so an unmatched set name returns the model's
                // empty results instead of throwing.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetClientModulesByServer(input.ServerName, input.SessionId);
                        break;
                    case "ByObject":
                        model.GetClientModulesByObject(input.InputObject);
                        break;
                }
                return model.GetClientModuleResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetSessionPrinterResults GetSessionPrinter(GetSessionPrinterParams input)
        {
            if (input == null || (input.ServerName == null && input.InputObject == null)) throw new ArgumentNullException("input");
            using (SessionPrinterModel model = new SessionPrinterModel("GetSessionPrinter"))
            {
                // Only the ByName set is dispatched; any other set name returns the model's
                // results without a query being made.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetSessionPrintersByServer(input.ServerName, input.SessionId);
                        break;
                }
                return model.GetSessionPrinterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetSessionProfileResults GetSessionProfile(GetSessionProfileParams input)
        {
            if (input == null || (input.ServerName == null && input.InputObject == null)) throw new ArgumentNullException("input");
            using (SessionProfileModel model = new SessionProfileModel("GetSessionProfile"))
            {
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        // Profile reads follow the same two-set pattern as client modules: server
                        // and session id by name, or an input object.
                        model.GetSessionProfileByServer(input.ServerName, input.SessionId);
                        break;
                    case "ByObject":
                        model.GetSessionProfileByObject(input.InputObject);
                        break;
                }
                return model.GetSessionProfileResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetSessionProcessResults GetSessionProcess(GetSessionProcessParams input)
        {
            if (input == null || (input.ServerName == null && input.InputObject == null)) throw new ArgumentNullException("input");
            using (SessionProcessModel model = new SessionProcessModel("GetSessionProcess"))
            {
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        // By name, the process query can be narrowed by both SessionId and
                        // ProcessId.
                        model.GetSessionProcesssByServer(input.ServerName, input.SessionId, input.ProcessId);
                        break;
                    case "ByObject":
                        model.GetSessionProcesssByObject(input.InputObject);
                        break;
                }
                return model.GetSessionProcessResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults StopSessionProcess(StopSessionProcessParams input)
        {
            if (input == null || (input.ServerName == null && input.InputObject == null)) throw new ArgumentNullException("input");
            using (SessionProcessModel model = new SessionProcessModel("StopSessionProcess"))
            {
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        // Stopping by name passes the server and process id; SessionId is not used
                        // on this path.
                        model.StopSessionProcesssByServer(input.ServerName, input.ProcessId);
                        break;
                    case "ByObject":
                        model.StopSessionProcesssByObject(input.InputObject);
                        break;
                }
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Routes session reads. For ByServerName, LocalhostOnly wins first, then a null or empty
        /// server name falls back to a farm-wide read with false, and only a named server uses the
        /// server query. ByFarm uses the farm read with true. An unknown set throws.
        /// </summary>
        private static void GetSessions(SessionModel model, GetSessionParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByServerName":
                    if (input.LocalhostOnly)
                    {
                        model.GetSessionsByLocalhost(input.SessionId);
                    }
                    else if (string.IsNullOrEmpty(input.ServerName))
                    {
                        // The same farm-wide read as ByFarm, but with false instead of true.
                        model.GetUserSessionsByFarm(false);
                    }
                    else
                    {
                        // The server query also takes the browser name and session id as further
                        // arguments.
                        model.GetSessionsByServerName(input.ServerName, input.BrowserName, input.SessionId);
                    }
                    break;
                case "ByFarm":
                    model.GetUserSessionsByFarm(true);
                    break;
                case "ByApplicationName":
                    model.GetSessionsByApplication(input.BrowserName, input.SessionId);
                    break;
                case "ByAccount":
                    model.GetSessionsByAccount(input.Account);
                    break;
                case "ByObject":
                    // The input-object query can also be narrowed by BrowserName.
                    model.GetSessionsByInputObject(input.InputObject, input.BrowserName);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }
        #endregion

        #region Streaming

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetStreamingSessionResults GetStreamingSession(GetStreamingSessionParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (StreamingSessionModel model = new StreamingSessionModel("GetStreamingSession"))
            {
                // Both the server name and the browser name go to the streaming model; either may
                // be left as sent.
                model.GetSessions(input.ServerName, input.BrowserName);
                return model.GetStreamingSessionResults;
            }
        }
        #endregion

        #region WorkerGroup

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetWorkerGroupResults GetWorkerGroup(GetWorkerGroupParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // The label follows the usual "GetWorkerGroup" + set name pattern.
            using (WorkerGroupModel model = new WorkerGroupModel("GetWorkerGroup" + input.ParameterSetName))
            {
                GetWorkerGroups(model, input);
                return model.GetWorkerGroupResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetWorkerGroup(WorkerGroupTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (WorkerGroupModel model = new WorkerGroupModel("SetWorkerGroup"))
            {
                // false updates existing worker groups; Credential and Force are passed through to
                // the model.
                model.SetWorkerGroups(input.Names, input.Template, input.Credential, false, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewWorkerGroup(WorkerGroupTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (WorkerGroupModel model = new WorkerGroupModel("NewWorkerGroup"))
            {
                // Creation uses the same model method with true, along with the same credential
                // and force values.
                model.SetWorkerGroups(input.Names, input.Template, input.Credential, true, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveWorkerGroup(WorkerGroupTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (WorkerGroupModel model = new WorkerGroupModel("RemoveWorkerGroup"))
            {
                // Names is passed unchecked to the removal.
                model.RemoveWorkerGroups(input.Names);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults DuplicateWorkerGroup(WorkerGroupTaskParams input)
        {
            if (input == null || input.Template == null) throw new ArgumentNullException("input");
            // GenerateNewName writes a free WorkerGroupName into input.Template before anything is
            // created.
            TaskResults results = GenerateNewName(input.Template);
            // An error from enumerating the farm's worker groups returns those results and creates
            // nothing.
            if (results.ErrorItems.Length > 0) return results;
            using (WorkerGroupModel model = new WorkerGroupModel("DuplicateWorkerGroup"))
            {
                // Creates through the same SetWorkerGroups path as NewWorkerGroup, with the
                // renamed template and the caller's Names list.
                model.SetWorkerGroups(input.Names, input.Template, input.Credential, true, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddWorkerGroupServer(WorkerGroupTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            // Server membership is read from the template below, so both names and template are
            // required.
            return ProcessWorkerGroupServer("AddWorkerGroupServer", input, true);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveWorkerGroupServer(WorkerGroupTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            // Removal shares ProcessWorkerGroupServer with false and the same checks.
            return ProcessWorkerGroupServer("RemoveWorkerGroupServer", input, false);
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetWorkerGroupServerResults GetWorkerGroupServer(WorkerGroupTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (WorkerGroupServerModel model = new WorkerGroupServerModel("GetWorkerGroupServer"))
            {
                // Names is passed as sent; the model returns the member servers for those groups.
                model.GetWorkerGroupServers(input.Names);
                return model.GetWorkerGroupServerResults;
            }
        }

        /// <summary>
        /// Routes worker-group reads by set name: an input object, a name list, a folder path, an
        /// application's browser name, or a server name with the ExplicitOnly switch. An unknown
        /// set throws.
        /// </summary>
        private static void GetWorkerGroups(WorkerGroupModel model, GetWorkerGroupParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByObject":
                    model.EnumWorkerGroupsByObject(input.InputObject);
                    break;
                case "ByName":
                    model.EnumWorkerGroups(input.Name);
                    break;
                case "ByFolderPath":
                    model.GetWorkerGroupsByFolder(input.FolderPath);
                    break;
                case "ByApplicationName":
                    model.GetWorkerGroupsByApp(input.BrowserName);
                    break;
                case "ByServerName":
                    model.GetWorkerGroupsByServer(input.ServerName, input.ExplicitOnly);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }

        /// <summary>
        /// Lists every worker group in the farm and appends "-1", "-2" and so on until the name
        /// matches none exactly, then writes it into the template. Example: "WG" and "WG-1" present
        /// gives "WG-2". The enumeration's results are returned for the caller's error check.
        /// </summary>
        private static TaskResults GenerateNewName(XAWorkerGroup worker)
        {
            string name = worker.WorkerGroupName;

            WorkerGroupModel model = new WorkerGroupModel("GenerateNewName");
            // A null filter makes the enumeration cover the whole farm.
            model.GetWorkerGroupsByFarm(null);
            string newName = name;
            int counter = 1;
            while (model.Items.Any(a => a.WorkerGroupName == newName))
            {
                newName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}", name, counter++);
            }
            LocalTrace.TraceInformation(LocalizedStrings.DebugGeneratedNewName(newName));
            worker.WorkerGroupName = newName;
            return model.TaskResults;
        }

        /// <summary>
        /// The template supplies three kinds of members at once, server names, server groups and
        /// OUs, and the credential is passed for the lookups; isAddTask fixes the direction on the
        /// model.
        /// </summary>
        private static TaskResults ProcessWorkerGroupServer(string message, WorkerGroupTaskParams input, bool isAddTask)
        {
            using (WorkerGroupServerModel model = new WorkerGroupServerModel(message, isAddTask))
            {
                model.SetWorkerGroupServers(input.Names, input.Template.ServerNames, input.Template.ServerGroups, input.Template.OUs, input.Credential);
                return model.TaskResults;
            }
        }
        #endregion

        #region FileType

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetFileTypeResults GetFileType(GetFileTypeParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // The label is "GetFileType" plus the set name.
            using (FileTypeModel model = new FileTypeModel("GetFileType" + input.ParameterSetName))
            {
                GetFileTypes(model, input);
                return model.GetFileTypeResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults UpdateFileType(UpdateFileTypeParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // Update operations are also routed by set name, so the name is required here too.
            using (FileTypeModel model = new FileTypeModel("UpdateFileType" + input.ParameterSetName))
            {
                UpdateFileTypes(model, input);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Routes file-type reads: a profile location with program name, a program location, an
        /// application's browser name, or the whole farm with the AssociatedOnly switch. An unknown
        /// set throws.
        /// </summary>
        private static void GetFileTypes(FileTypeModel model, GetFileTypeParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByProfileLocation":
                    model.GetFileTypesByProfile(input.ProfileLocation, input.ProfileProgramName);
                    break;
                case "ByProgramLocation":
                    model.GetFileTypesByProgramLocation(input.ProgramLocation);
                    break;
                case "ByApplicationName":
                    model.GetFileTypesByApp(input.BrowserName);
                    break;
                case "ByFarm":
                    model.GetFileTypesByFarm(input.AssociatedOnly);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }

        /// <summary>
        /// Routes file-type updates. ByName and ByInstance share UpdateFileTypesByName; the
        /// instance case builds a one-element list holding the local machine name. An unknown set
        /// throws.
        /// </summary>
        private static void UpdateFileTypes(FileTypeModel model, UpdateFileTypeParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByName":
                    model.UpdateFileTypesByName(input.ServerName);
                    break;
                case "ByProfileLocation":
                    model.UpdateFileTypesByProfile(input.ProfileLocation, input.ProfileProgramName);
                    break;
                case "ByObject":
                    model.UpdateFileTypesByObject(input.FileType);
                    break;
                case "ByInstance":
                    // Environment.MachineName makes ByInstance equal to ByName called with just
                    // this server's name.
                    model.UpdateFileTypesByName(new string[] { Environment.MachineName });
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }
        #endregion

        #region LoadEvaluator

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetLoadEvaluatorResults GetLoadEvaluator(GetLoadEvaluatorParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // The label is "GetLoadEvaluator" plus the set name.
            using (LoadEvaluatorModel model = new LoadEvaluatorModel("GetLoadEvaluator" + input.ParameterSetName))
            {
                GetLoadEvaluators(model, input);
                return model.GetLoadEvaluatorResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetLoadEvaluator(LoadEvaluatorTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (LoadEvaluatorModel model = new LoadEvaluatorModel("SetLoadEvaluator"))
            {
                // RemovedRules lets an update drop rules the template no longer carries; false
                // selects update.
                model.SetLoadEvaluators(input.Names, input.Template, input.RemovedRules, false);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewLoadEvaluator(LoadEvaluatorTaskParams input)
        {
            if (input == null || input.Names == null || input.Template == null) throw new ArgumentNullException("input");
            using (LoadEvaluatorModel model = new LoadEvaluatorModel("NewLoadEvaluator"))
            {
                // Creation passes the same removed-rule list with true.
                model.SetLoadEvaluators(input.Names, input.Template, input.RemovedRules, true);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveLoadEvaluator(LoadEvaluatorTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (LoadEvaluatorModel model = new LoadEvaluatorModel("RemoveLoadEvaluator"))
            {
                // Names is passed as sent to the removal.
                model.RemoveLoadEvaluators(input.Names);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AttachLoadEvaluator(AttachLoadEvaluatorParams input)
        {
            if (input == null || input.TargetNames == null) throw new ArgumentNullException("input");
            using (LoadEvaluatorModel model = new LoadEvaluatorModel("AttachLoadEvaluator"))
            {
                // One evaluator name is attached to many targets; IsTargetApp tells the model
                // whether the targets are apps or servers.
                model.AttachLoadEvaluator(input.Name, input.TargetNames, input.IsTargetApp);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults DuplicateLoadEvaluator(LoadEvaluatorTaskParams input)
        {
            if (input == null || input.Template == null) throw new ArgumentNullException("input");
            // The template's LoadEvaluatorName is replaced with a free farm-wide name before
            // creation.
            TaskResults results = GenerateNewName(input.Template);
            // Errors from the enumeration stop the duplicate and return those results.
            if (results.ErrorItems.Length > 0) return results;
            using (LoadEvaluatorModel model = new LoadEvaluatorModel("DuplicateLoadEvaluator"))
            {
                // The new name is the only target, no rules are listed for removal, and true
                // creates a new evaluator from the template.
                model.SetLoadEvaluators(new string[] { input.Template.LoadEvaluatorName }, input.Template, new LoadEvaluatorRuleType[] { }, true);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Routes load-evaluator reads. ByName uses the farm enumeration for a null list or any
        /// wildcard, otherwise a direct name lookup. The server and application cases skip the
        /// query entirely when their key is missing, which leaves the results empty. An unknown set
        /// throws.
        /// </summary>
        private static void GetLoadEvaluators(LoadEvaluatorModel model, GetLoadEvaluatorParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByObject":
                    model.EnumLoadEvaluatorsByObject(input.InputObject);
                    break;
                case "ByName":
                    if (IsWildcard(input.Name))
                        model.EnumLoadEvaluatorsByFarm(input.Name);
                    else
                        model.EnumLoadEvaluatorsByName(input.Name);
                    break;
                case "ByServerName":
                    // A null server list means no query, not a farm-wide one.
                    if (input.ServerName != null)
                        model.EnumLoadEvaluatorsByServer(input.ServerName);
                    break;
                case "ByApplicationName":
                    // A null or empty browser name skips the application query.
                    if (!string.IsNullOrEmpty(input.BrowserName))
                        model.EnumLoadEvaluatorsByApp(input.BrowserName);
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }

        /// <summary>
        /// Lists every load evaluator in the farm and appends "-1", "-2" and so on to the
        /// template's name until it matches none exactly, then writes the result into the template.
        /// The enumeration's results are returned so the caller can stop on errors.
        /// </summary>
        private static TaskResults GenerateNewName(XALoadEvaluator le)
        {
            string name = le.LoadEvaluatorName;

            LoadEvaluatorModel model = new LoadEvaluatorModel("GenerateNewName");
            // A null filter enumerates every evaluator in the farm.
            model.EnumLoadEvaluatorsByFarm(null);
            string newName = name;
            int counter = 1;
            while (model.Items.Any(a => a.LoadEvaluatorName == newName))
            {
                newName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}", name, counter++);
            }
            LocalTrace.TraceInformation(LocalizedStrings.DebugGeneratedNewName(newName));
            le.LoadEvaluatorName = newName;
            return model.TaskResults;
        }
        #endregion

        #region PrinterDriver
        
        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults UpdatePrinterDriver(UpdatePrintServerParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverModel model = new PrinterDriverModel("UpdatePrinterDriver"))
            {
                // Driver information is refreshed for the given server name.
                model.UpdatePrinterInfo(input.ServerName);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPrinterDriverResults GetPrinterDriver(GetPrinterDriverParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverModel model = new PrinterDriverModel("GetPrinterDriver"))
            {
                // No default case: an unmatched set name returns empty results without an
                // exception.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetPrinterDriversByName(input.DriverName);
                        break;
                    case "ByObject":
                        model.GetPrinterDriversByObject(input.InputDriver);
                        break;
                    case "ByServerName":
                        model.GetPrinterDriversByServer(input.ServerName);
                        break;
                }
                return model.GetPrinterDriverResults;
            }
        }
        
        #endregion

        #region AutoReplicatedPrinterDriver
        
        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAutoReplicatedPrinterDriverResults GetAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (AutoReplicatedPrinterDriverModel model = new AutoReplicatedPrinterDriverModel("GetAutoReplicatedPrinterDriver"))
            {
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        // The name lookup for auto-replicated drivers also takes a server name.
                        model.GetPrinterDriversByName(input.DriverName, input.ServerName);
                        break;
                    case "ByObject":
                        model.GetPrinterDriversByObject(input.InputObject);
                        break;
                }
                return model.GetAutoReplicatedPrinterDriverResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveAutoReplicatedPrinterDriver(GetAutoReplicatedPrinterDriverParams input)
        {
            // Removal needs the driver objects to remove.
            if (input == null || input.InputObject == null) throw new ArgumentNullException("input");
            using (AutoReplicatedPrinterDriverModel model = new AutoReplicatedPrinterDriverModel("RemoveAutoReplicatedPrinterDriver"))
            {
                model.RemoveAutoReplicatedPrinterDrivers(input.InputObject);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewAutoReplicatedPrinterDriver(NewAutoReplicatedPrinterDriverParams input)
        {
            if (input == null || input.Driver == null) throw new ArgumentNullException("input");
            using (AutoReplicatedPrinterDriverModel model = new AutoReplicatedPrinterDriverModel("NewAutoReplicatedPrinterDriver"))
            {
                // Each driver is created in turn on the same model, so the results of all drivers
                // accumulate in one TaskResults; an empty array yields empty results.
                foreach (var driver in input.Driver)
                {
                    model.CreateAutoReplicatedPrinterDriver(driver);
                }
                return model.TaskResults;
            }
        }
        #endregion

        #region ReplicatePrinterDriver
        
        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults ReplicatePrinterDriver(ReplicatePrinterDriverParams input)
        {
            // The drivers and target server are required; the source server is passed as sent.
            if (input == null || input.Driver == null || input.TargetServerName == null) throw new ArgumentNullException("input");
            using (PrinterDriverModel model = new PrinterDriverModel("ReplicatePrinterDriver"))
            {
                // Overwrite is passed on, letting the model replace drivers already on the target.
                model.ReplicatePrinterDriver(input.Driver, input.SourceServerName, input.TargetServerName, input.Overwrite);
                return model.TaskResults;
            }
        }
        #endregion

        #region Zone

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetZoneResults GetZone(GetZoneParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ZoneModel model = new ZoneModel("GetZone"))
            {
                // No field of the input is read; all zones are returned.
                model.GetZones();
                return model.GetZoneResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetServerZone(SetServerZoneParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ZoneModel model = new ZoneModel("SetServerZone"))
            {
                // Servers, zone name, election preference and Force go to a single move call.
                model.MoveServersToZones(input.Servers, input.ZoneName, input.ElectionPreference, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetZoneHostResults GetZoneHosts(GetZoneParams input)
        {
            // The zone's name is required because hosts are listed for one zone.
            if (input == null || input.ZoneName == null) throw new ArgumentNullException("input");
            using (ZoneHostModel model = new ZoneHostModel("GetZoneHosts"))
            {
                model.GetZoneHosts(input.ZoneName);
                return model.GetZoneHostResults;
            }
        }
        #endregion

        #region Folder

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetFolderResults GetFolder(GetFolderParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // Recurse is fixed on the model at construction, so it applies to whichever branch the
            // dispatcher takes.
            using (FolderModel model = new FolderModel("GetFolder" + input.ParameterSetName, input.Recurse))
            {
                GetFolders(model, input);
                return model.GetFolderResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveFolder(FolderItemParams input)
        {
            if (input == null || input.Items == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("RemoveFolder"))
            {
                // The listed folder items are removed by the model, which reports per item.
                model.RemoveFolders(input.Items);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults MoveFolder(MoveFolderParams input)
        {
            if (input == null || input.Items == null || input.ToFolderPath == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("MoveFolder"))
            {
                // Force is passed through to the move.
                model.MoveFolders(input.Items, input.ToFolderPath, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults CopyFolder(CopyFolderParams input)
        {
            if (input == null || input.Items == null || input.ToFolderPath == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("CopyFolder"))
            {
                // Copy uses the same items, target path and Force as MoveFolder.
                model.CopyFolders(input.Items, input.ToFolderPath, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewFolder(NewFolderParams input)
        {
            if (input == null || input.FolderPath == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("NewFolder"))
            {
                // The new folder can take the privileges of its parent when
                // CopyPrivilegesFromParent is set.
                model.NewFolders(input.FolderPath, input.CopyPrivilegesFromParent, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults MoveApp(MoveFolderParams input)
        {
            if (input == null || input.Items == null || input.ToFolderPath == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("MoveApp"))
            {
                // Apps are moved through the folder model with the same shape of input as folder
                // moves.
                model.MoveApps(input.Items, input.ToFolderPath, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults MoveServer(MoveFolderParams input)
        {
            if (input == null || input.Items == null || input.ToFolderPath == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("MoveServer"))
            {
                // Of the move operations, only servers also pass FromFolderPath.
                model.MoveServers(input.Items, input.FromFolderPath, input.ToFolderPath, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults MoveWorkerGroup(MoveFolderParams input)
        {
            if (input == null || input.Items == null || input.ToFolderPath == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("MoveServer"))
            {
                // Worker groups are moved through the same folder model with the target path and
                // Force.
                model.MoveWorkerGroups(input.Items, input.ToFolderPath, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RenameFolder(RenameFolderParams input)
        {
            if (input == null || input.FolderPath == null || input.NewName == null) throw new ArgumentNullException("input");
            using (FolderModel model = new FolderModel("RenameFolder"))
            {
                // The folder to rename and its new name are both required.
                model.RenameFolder(input.FolderPath, input.NewName);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// Routes folder reads by name, by input object, or by traversal from a path; there is no
        /// default case, so an unmatched set name returns empty results rather than throwing.
        /// </summary>
        private static void GetFolders(FolderModel model, GetFolderParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByName":
                    model.EnumFoldersByName(input.FolderPath);
                    break;
                case "ByObject":
                    model.EnumFoldersByObject(input.InputFolder);
                    break;
                case "ByFolderPath":
                    model.TraverseFolders(input.FolderPath);
                    break;
            }
        }
        #endregion

        #region Farm

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetFarmResults GetFarm(GetFarmParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (FarmModel model = new FarmModel("GetFarm"))
            {
                // LocalhostOnly is handed to the model, which decides how much farm data to read.
                model.GetFarm(input.LocalhostOnly);
                return model.GetFarmResults;
            }
        }
        #endregion

        #region Server

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetServerResults GetServer(GetServerParams input)
        {
            if (input == null || input.ParameterSetName == null) throw new ArgumentNullException("input");
            // CommonDataOnly is fixed on the model at construction and applies to every branch of
            // GetServers.
            using (ServerModel model = new ServerModel("GetServer" + input.ParameterSetName, input.CommonDataOnly))
            {
                GetServers(model, input);
                return model.GetServerResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetServer(ServerTaskParams input)
        {
            if (input == null || input.ParameterSetName == null || input.ServerTemplate == null) throw new ArgumentNullException("input");
            using (ServerModel model = new ServerModel("SetServer"))
            {
                // ByInstance only changes the local server's logon mode from the template; every
                // other set name, including unknown ones, updates the listed servers with the
                // whole template.
                switch (input.ParameterSetName)
                {
                    case "ByInstance":
                        model.SetLocalServerLogon(input.ServerTemplate.LogOnMode);
                        break;
                    default:
                        model.SetServers(input.Servers, input.ServerTemplate);
                        break;
                }
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveServer(ServerTaskParams input)
        {
            if (input == null || input.Servers == null) throw new ArgumentNullException("input");
            using (ServerModel model = new ServerModel("RemoveServer"))
            {
                // Force is passed on with the server list.
                model.RemoveServers(input.Servers, input.Force);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetServerLoadResults GetServerLoad(ServerTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ServerLoadModel model = new ServerLoadModel("GetServerLoad"))
            {
                // ByName reads the listed servers' loads and ByInstance the local server's; other
                // set names return empty results.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetServerLoads(input.Servers);
                        break;
                    case "ByInstance":
                        model.GetLocalServerLoad();
                        break;
                }
                return model.GetServerLoadResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetMemoryOptimizationResults GetMemoryOptimization(ServerTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (MemoryOptimizationModel model = new MemoryOptimizationModel("GetMemoryOptimization"))
            {
                // The server list is passed as sent; the model returns memory-optimization data
                // for those servers.
                model.GetMemoryOptimizations(input.Servers);
                return model.GetMemoryOptimizationResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetServerHotfixResults GetServerHotfix(ServerTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ServerHotfixModel model = new ServerHotfixModel("GetServerHotfix"))
            {
                // Hotfix data is read per listed server.
                model.GetServerHotfixByServer(input.Servers);
                return model.GetServerHotfixResults;
            }
        }

        /// <summary>
        /// Routes server reads by set name: a folder path, an application, a zone with the
        /// OnlineOnly switch, a load evaluator, an account authority, an input object, a name list,
        /// a printer driver, a worker group with ExplicitOnly, or the local host alone. An unknown
        /// set throws.
        /// </summary>
        private static void GetServers(ServerModel model, GetServerParams input)
        {
            switch (input.ParameterSetName)
            {
                case "ByFolderPath":
                    model.GetServersByFolder(input.FolderPath);
                    break;
                case "ByApplicationName":
                    model.GetServersByApp(input.BrowserName);
                    break;
                case "ByZoneName":
                    model.GetServersByZoneName(input.ZoneName, input.OnlineOnly);
                    break;
                case "ByLoadEvaluator":
                    model.GetServersByLoadEvaluator(input.LoadEvaluatorName);
                    break;
                case "ByAccountAuthority":
                    model.GetServersByAccountAuthority(input.AccountAuthorityName);
                    break;
                case "ByObject":
                    model.GetServersByObject(input.InputServer);
                    break;
                case "ByName":
                    model.GetServersByInputName(input.Name);
                    break;
                case "ByPrinterDriver":
                    model.GetServersByPrinterDriver(input.DriverName);
                    break;
                case "ByWorkerGroupName":
                    model.GetServersByWorkerGroup(input.WorkerGroupName, input.ExplicitOnly);
                    break;
                case "ByInstance":
                    model.GetLocalHostOnly();
                    break;
                default:
                    UnexpectedParameterSet(input);
                    break;
            }
        }
        #endregion

        #region Operations of the newer cmdlets

        /// <summary>
        /// IFarmTasks' check, for in-process callers that hold the service through the interface.
        /// </summary>
        bool IFarmTasks.IsImaNetInitialized()
        {
            // The explicit member forwards to the static method, so in-process and static callers
            // share one check.
            return IsImaNetInitialized();
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetAppServerBindingResults GetAppServerBinding(GetAppParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (AppServerBindingModel model = new AppServerBindingModel("GetAppServerBinding"))
            {
                // Bindings are read by the app names given in the shared GetAppParams.
                model.GetAppServerBindings(input.Name);
                return model.GetAppResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetAppServerBinding(SetAppServerBindingParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (AppServerBindingModel model = new AppServerBindingModel("SetAppServerBinding"))
            {
                // The bindings, executable and working directory are applied together in one model
                // call.
                model.SetAppServerBindings(input.Bindings, input.CommandLineExecutable, input.WorkingDirectory);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetIconStreamResults GetIconStream(GetIconStreamParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            // Index is fixed on the model at construction and applies to every lookup branch.
            using (IconModel model = new IconModel("GetIconStream", input.Index))
            {
                // No default case: an unmatched set name returns the model's results without a
                // lookup.
                switch (input.ParameterSetName)
                {
                    case "ByFileName":
                        model.GetIconStreamByFileName(input.FileName, input.ServerName);
                        break;
                    case "ByContentLocation":
                        model.GetIconStreamByContentLocation(input.ContentLocation, input.IgnoreFavIcon);
                        break;
                    case "ByProfileLocation":
                        model.GetIconStreamByProfileLocation(input.ProfileLocation, input.ProfileProgramName, input.ProfileDefault);
                        break;
                    case "ByTypeDefault":
                        model.GetIconStreamByTypeDefault(input.TypeDefault);
                        break;
                    case "ByName":
                        // The ByName set reads no input field at all.
                        model.GetIconStreamByObrotroProvided();
                        break;
                    case "ByObject":
                        model.GetIconStreamByInputObject(input.IconData);
                        break;
                    // ByInstance takes the same path as ByObject, reading the icon from IconData.
                    case "ByInstance":
                        model.GetIconStreamByInputObject(input.IconData);
                        break;
                }
                return model.GetIconStreamResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetFarmConfigurationResults GetFarmConfiguration(FarmConfigurationTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (FarmConfigurationModel model = new FarmConfigurationModel("GetFarmConfiguration"))
            {
                // The input is checked but no field of it is read.
                model.GetFarmConfiguration();
                return model.GetFarmConfigurationResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetFarmConfiguration(FarmConfigurationTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (FarmConfigurationModel model = new FarmConfigurationModel("SetFarmConfiguration"))
            {
                // The farm template, memory-optimization credential, configuration-log user and
                // password, and loopback server names are applied in one call.
                model.SetFarmConfiguration(input.FarmTemplate, input.MemoryOptimizationCredential, input.ConfigLogUser, input.ConfigLogPassword, input.LoopbackServerNames);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetHmrTestResults GetHmrTest(GetHmrTestParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (HmrTestModel model = new HmrTestModel("GetHmrTest"))
            {
                // ByName passes the test names with a server name; ByObject passes input tests
                // with the same server name. Other set names return empty results.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetHmrTests(input.Name, input.ServerName);
                        break;
                    case "ByObject":
                        model.GetHmrTestsByObject(input.InputTest, input.ServerName);
                        break;
                }
                return model.GetHmrTestResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewHmrTest(HmrTestTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (HmrTestModel model = new HmrTestModel("NewHmrTest"))
            {
                // Creation uses only the template.
                model.NewHmrTest(input.Template);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetHmrTest(HmrTestTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (HmrTestModel model = new HmrTestModel("SetHmrTest"))
            {
                // The named tests are updated from the template.
                model.SetHmrTest(input.Names, input.Template);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveHmrTest(HmrTestTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (HmrTestModel model = new HmrTestModel("RemoveHmrTest"))
            {
                // Removal is scoped by test names and a server name.
                model.RemoveHmrTests(input.Names, input.ServerName);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetVirtualIPRangeResults GetVirtualIPRange(GetFarmParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (VirtualIPModel model = new VirtualIPModel("GetVirtualIPRange"))
            {
                // Ranges are read from the farm; no field of the input is used.
                model.GetVirtualIPRanges();
                return model.GetVirtualIPRangeResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewVirtualIPRange(VirtualIPRangeTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (VirtualIPModel model = new VirtualIPModel("NewVirtualIPRange"))
            {
                // One range is added from the template.
                model.AddVirtualIPRange(input.Template);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveVirtualIPRange(VirtualIPRangeTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (VirtualIPModel model = new VirtualIPModel("RemoveVirtualIPRange"))
            {
                // The listed ranges are removed.
                model.RemoveVirtualIPRange(input.VirtualIPRanges);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults TestLicenseServer(LicenseServerParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (FarmConfigurationModel model = new FarmConfigurationModel("TestLicenseServer"))
            {
                // The whole input is handed to the farm configuration model for the license-server
                // test.
                model.TestLicenseServer(input);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetServerConfigurationResults GetServerConfiguration(ServerConfigurationTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            // CommonDataOnly is fixed on the model at construction.
            using (ServerConfigurationModel model = new ServerConfigurationModel("GetServerConfiguration", input.CommonDataOnly))
            {
                model.GetServerConfiguration(input.Servers);
                return model.GetServerConfigurationResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetServerConfiguration(ServerConfigurationTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ServerConfigurationModel model = new ServerConfigurationModel("SetServerConfiguration"))
            {
                // The listed servers are updated from the template in one call.
                model.SetServers(input.Servers, input.ServerTemplate);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetServerCounterResults GetServerCounter(ServerTaskParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ServerCounterModel model = new ServerCounterModel("GetServerCounter"))
            {
                // Counters are read per listed server.
                model.GetServerCounterByServer(input.Servers);
                return model.GetServerCounterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetSessionCounterResults GetSessionCounter(GetSessionCounterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (SessionCounterModel model = new SessionCounterModel("GetSessionCounter"))
            {
                // ByName reads a session by server and id, ByObject from an input object; other
                // set names return empty results.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetSessionCounterByServer(input.ServerName, input.SessionId);
                        break;
                    case "ByObject":
                        model.GetSessionCounterByObject(input.InputObject);
                        break;
                }
                return model.GetSessionCounterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetSessionCounter(SetSessionCounterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (SessionCounterModel model = new SessionCounterModel("SetSessionCounter"))
            {
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        // BandwidthCap is applied to the session addressed by server and id.
                        model.SetSessionCounterByServer(input.ServerName, input.SessionId, input.BandwidthCap);
                        break;
                    case "ByObject":
                        // The same cap is applied to the sessions given as input objects.
                        model.SetSessionCounterByObject(input.InputObject, input.BandwidthCap);
                        break;
                }
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetOfflineLicenseResults GetOfflineLicense(GetOfflineLicenseParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (OfflineLicenseModel model = new OfflineLicenseModel("GetOfflineLicense"))
            {
                // Offline licenses are read for the given user name.
                model.GetLicenses(input.UserName);
                return model.GetOfflineLicenseResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetProfileAppResults GetProfileApp(GetProfileAppParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ProfileModel model = new ProfileModel("GetProfileApp"))
            {
                // The profile at the given location is read.
                model.GetProfile(input.ProfileLocation);
                return model.GetProfileAppResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPrinterResults GetPrinter(GetPrinterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterModel model = new PrinterModel("GetPrinter"))
            {
                // ByName reads printers by name, ByObject by input object; other set names return
                // empty results.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetPrintersByName(input.PrinterName);
                        break;
                    case "ByObject":
                        model.GetPrintersByObject(input.InputObject);
                        break;
                }
                return model.GetPrinterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults UpdatePrintServer(UpdatePrintServerParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrintServerModel model = new PrintServerModel("UpdatePrintServer"))
            {
                // ByName only refreshes printer information for the servers, while ByAccount also
                // passes a credential to update the print servers themselves.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.UpdatePrinterInfo(input.ServerName);
                        break;
                    case "ByAccount":
                        model.UpdatePrintServers(input.ServerName, input.Credential);
                        break;
                }
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPrintServerResults GetPrintServer(GetPrintServerParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrintServerModel model = new PrintServerModel("GetPrintServer"))
            {
                // Print servers are read by name.
                model.GetServersByName(input.ServerName);
                return model.GetPrintServerResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults ImportPrintServer(ImportPrintServerParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrintServerModel model = new PrintServerModel("ImportPrintServer"))
            {
                // Import takes the server names and a credential.
                model.ImportPrintServers(input.ServerName, input.Credential);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemovePrintServer(ImportPrintServerParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrintServerModel model = new PrintServerModel("RemovePrintServer"))
            {
                // Removal is by server name alone.
                model.RemovePrintServers(input.ServerName);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetClientPrinterResults GetClientPrinter(GetClientPrinterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ClientPrinterModel model = new ClientPrinterModel("GetClientPrinter"))
            {
                // ByName reads client printers by client name, ByObject by input object.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetPrintersByName(input.ClientName);
                        break;
                    case "ByObject":
                        model.GetPrintersByObject(input.InputObject);
                        break;
                }
                return model.GetClientPrinterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewClientPrinter(NewClientPrinterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ClientPrinterModel model = new ClientPrinterModel("NewClientPrinter"))
            {
                // One printer definition is created from input.Printer.
                model.CreateClientPrinter(input.Printer);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveClientPrinter(GetClientPrinterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ClientPrinterModel model = new ClientPrinterModel("RemoveClientPrinter"))
            {
                // The printers given as input objects are removed.
                model.RemoveClientPrinters(input.InputObject);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults ResetClientPrinter(GetClientPrinterParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (ClientPrinterModel model = new ClientPrinterModel("ResetClientPrinter"))
            {
                // The printers given as input objects are reset.
                model.ResetClientPrinters(input.InputObject);
                return model.TaskResults;
            }
        }

        /// <summary>
        /// The session printers of policies (ISessionTasks' GetSessionPrinter, on the class, lists
        /// those of a session).
        /// </summary>
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        GetSessionPrinterResults IPrinterTasks.GetSessionPrinter(GetSessionPrinterParams input)
        {
            // Reached only through an IPrinterTasks reference; a reference of the class or of
            // ISessionTasks reaches the public GetSessionPrinter above instead.
            if (input == null) throw new ArgumentNullException("input");
            // The label differs from the public method's, so traces can tell a policy printer read
            // from a session printer read.
            using (SessionPrinterModel model = new SessionPrinterModel("GetPolicySessionPrinter"))
            {
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        // By name, printers are read for one policy and can be narrowed by printer
                        // name.
                        model.GetPolicySessionPrinters(input.PolicyName, input.PrinterName);
                        break;
                    case "ByObject":
                        model.GetPolicySessionPrintersByObject(input.InputObject);
                        break;
                    // Unlike the public overload, an unmatched set name throws here.
                    default:
                        UnexpectedParameterSet(input);
                        break;
                }
                return model.GetSessionPrinterResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults AddSessionPrinter(SetSessionPrinterParams input)
        {
            // Both the policy and the printer to add are required.
            if (input == null || input.PolicyName == null || input.Printer == null) throw new ArgumentNullException("input");
            using (SessionPrinterModel model = new SessionPrinterModel("AddSessionPrinter"))
            {
                model.AddPolicySessionPrinter(input.PolicyName, input.Printer);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetSessionPrinter(SetSessionPrinterParams input)
        {
            if (input == null || input.PolicyName == null || input.Printer == null) throw new ArgumentNullException("input");
            using (SessionPrinterModel model = new SessionPrinterModel("SetSessionPrinter"))
            {
                // The printer in the named policy is replaced with input.Printer.
                model.SetPolicySessionPrinter(input.PolicyName, input.Printer);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemoveSessionPrinter(RemoveSessionPrinterParams input)
        {
            if (input == null || input.Printers == null) throw new ArgumentNullException("input");
            using (SessionPrinterModel model = new SessionPrinterModel("RemoveSessionPrinter"))
            {
                // The printers list is removed from the named policy; PolicyName is passed as
                // sent.
                model.RemovePolicySessionPrinters(input.PolicyName, input.Printers);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPrinterDriverCompatibilityResults GetPrinterDriverCompatibility(GetPrinterDriverCompatibilityParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverCompatibilityModel model = new PrinterDriverCompatibilityModel("GetPrinterDriverCompatibility"))
            {
                // ByName passes the driver name with the OS version and the Is64Bit flag; ByObject
                // passes input objects. Other set names return empty results.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetPrinterDriversByName(input.DriverName, input.OSVersion, input.Is64Bit);
                        break;
                    case "ByObject":
                        model.GetPrinterDriversByObject(input.InputObject);
                        break;
                }
                return model.GetPrinterDriverCompatibilityResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewPrinterDriverCompatibility(NewPrinterDriverCompatibilityParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverCompatibilityModel model = new PrinterDriverCompatibilityModel("NewPrinterDriverCompatibility"))
            {
                // One compatibility entry is created from input.Driver.
                model.CreatePrinterDriverCompatibility(input.Driver);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetPrinterDriverCompatibility(SetPrinterDriverCompatibilityParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverCompatibilityModel model = new PrinterDriverCompatibilityModel("SetPrinterDriverCompatibility"))
            {
                // The existing entries are updated from the template object.
                model.SetPrinterDriverCompatibility(input.InputObject, input.TemplateObject);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemovePrinterDriverCompatibility(GetPrinterDriverCompatibilityParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverCompatibilityModel model = new PrinterDriverCompatibilityModel("RemovePrinterDriverCompatibility"))
            {
                // The entries given as input objects are removed.
                model.RemovePrinterDriverCompatibility(input.InputObject);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public GetPrinterDriverMappingResults GetPrinterDriverMapping(GetPrinterDriverMappingParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverMappingModel model = new PrinterDriverMappingModel("GetPrinterDriverMapping"))
            {
                // ByName reads mappings by client driver name, ByObject by input object.
                switch (input.ParameterSetName)
                {
                    case "ByName":
                        model.GetPrinterDriversByName(input.ClientDriverName);
                        break;
                    case "ByObject":
                        model.GetPrinterDriversByObject(input.InputObject);
                        break;
                }
                return model.GetPrinterDriverMappingResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults NewPrinterDriverMapping(NewPrinterDriverMappingParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverMappingModel model = new PrinterDriverMappingModel("NewPrinterDriverMapping"))
            {
                // One mapping is created from input.Driver.
                model.CreatePrinterDriverMapping(input.Driver);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults SetPrinterDriverMapping(SetPrinterDriverMappingParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverMappingModel model = new PrinterDriverMappingModel("SetPrinterDriverMapping"))
            {
                // The existing mappings are updated from the template object.
                model.SetPrinterDriverMapping(input.InputObject, input.TemplateObject);
                return model.TaskResults;
            }
        }

        /// <ExternalApi />
        [OperationBehavior(Impersonation = ImpersonationOption.Required)]
        public TaskResults RemovePrinterDriverMapping(GetPrinterDriverMappingParams input)
        {
            if (input == null) throw new ArgumentNullException("input");
            using (PrinterDriverMappingModel model = new PrinterDriverMappingModel("RemovePrinterDriverMapping"))
            {
                // The mappings given as input objects are removed.
                model.RemovePrinterDriverMapping(input.InputObject);
                return model.TaskResults;
            }
        }
        #endregion
    }
}

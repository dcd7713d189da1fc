/*
 * Builds application reports from the IMA farm store for a list of application names. Each name is
 * resolved to common application details, turned into an XAApplicationReport, and then filled with
 * installed and/or streamed details depending on its application type, followed by file types and
 * accounts. The three dictionaries belong to the model instance and are passed to the folder,
 * server and worker group resolvers on every report, so whatever they hold carries over across all
 * names read by one instance. Read failures are recorded on Handler, and GetAppReportResults
 * returns the gathered items together with those errors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Management.Automation;


using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.SubSystems;
using Obrotro.IMA.Interop;


namespace Obrotro.XenApp.Service
{
    internal class AppReportModel : TraceModel<XAApplicationReport>
    {
        Dictionary<ulong, string> folderCache = new Dictionary<ulong, string>();
        Dictionary<ulong, string> serverCache = new Dictionary<ulong, string>();
        Dictionary<ulong, WorkerGroup> workerCache = new Dictionary<ulong, WorkerGroup>();

        public AppReportModel(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Builds a new result object on each read, so read it after GetAppReports has run to get
        /// both the reports and any errors.
        /// </summary>
        public GetAppReportResults GetAppReportResults
        {
            get
            {
                return new GetAppReportResults
                {
                    Apps = this.Items,
                    ErrorItems = this.Handler.Errors
                };
            }
        }

        internal void GetAppReports(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // A name that cannot be read yields null here rather than stopping the batch; the
            // details of why are left on Handler.
            this.AddRange(names.Select(name => GetAppReportByName(name)));
        }

        internal XAApplicationReport GetAppReportByName(string name)
        {
            ImaCommonAppDetailsV1 app = AppConverter.GetCommonApp(name, Handler);
            // A null from GetCommonApp stops the report for this name and is passed on as a null
            // result.
            if (app != null)
            {
                return GetXAApplicationReport(app.App);
            }
            return null;
        }

        internal XAApplicationReport GetXAApplicationReport(ImaCommonAppDetails imaApp)
        {
            if (imaApp == null)
                return null;

            XAApplicationReport obrotroApp = new XAApplicationReport();
            // The folder is resolved from the raw IMA folder before SetCommonApp runs; the browser
            // name is passed along for error context.
            obrotroApp.FolderPath = AppModel.GetAppFolder(imaApp.CommonAppFolder, imaApp.BrowserName, folderCache, Handler);
            AppConverter.SetCommonApp(obrotroApp, imaApp);
            obrotroApp.IconData = AppConverter.GetIconStream(imaApp, Handler);

            string errorMsg = LocalizedStrings.ErrorReadingApp(imaApp.BrowserName);

            // ApplicationType is set by SetCommonApp just above; types with no case here, such as
            // Content, skip both detail reads.
            switch (obrotroApp.ApplicationType)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    // The model itself is passed so that the static reader can reach the
                    // instance's server and worker group dictionaries.
                    if (!ReadInstalledApp(obrotroApp, errorMsg, this))
                      return null;
                    break;

                case ApplicationType.StreamedToClient:
                    if (!ReadStreamedApp(obrotroApp, errorMsg, Handler))
                      return null;
                    break;

                // These hybrid types need both reads, and a failure in either one discards the
                // whole report.
                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    if (!ReadInstalledApp(obrotroApp, errorMsg, this))
                        return null;
                    if (!ReadStreamedApp(obrotroApp, errorMsg, Handler))
                        return null;
                    break;
            }

            // Common properties
            obrotroApp.FileTypes = ReadFileTypes(obrotroApp.BrowserName, obrotroApp.ApplicationType.Value, Handler);
            // Accounts are converted with a newly constructed ImaCredential.
            obrotroApp.Accounts = AccountConverter.ToXAAccountArray(imaApp.Users, new ImaCredential(), Handler);

            return obrotroApp;
        }

        /// <summary>
        /// Returns null rather than an empty array for Content and ServerDesktop apps and when the
        /// IMA query fails.
        /// </summary>
        internal static XAFileType[] ReadFileTypes(string browserName, ApplicationType appType, ErrorHandler handler)
        {
            // file types aren't supported for these two app types
            if (appType == ApplicationType.Content || appType == ApplicationType.ServerDesktop)
                return null;

            ImaFileType[] imaFileTypes;
            IMAResult ret = ImaInterop.ComApp.GetFileTypesByBrowserName(browserName, false, out imaFileTypes);
            if (handler.CheckImaError(ret, LocalizedStrings.ErrorReadingApp(browserName), "GetFileTypesByBrowserName", browserName))
            {
                return Array.ConvertAll(imaFileTypes, MiscConverter.ToXAFileType);
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the MF read fails. If the server table or its server list is
        /// missing, ServerNames and WorkerGroupNames stay unset but the read still counts as a
        /// success.
        /// </summary>
        static bool ReadInstalledApp(XAApplicationReport obrotroApp, string errorMsg, AppReportModel model)
        {
            MFAppDetailsV5 mfApp;
            IMAResult ret = ImaInterop.MFApp.ReadApplicationByBrowserNameV5(obrotroApp.BrowserName, false, out mfApp);
            if (!model.Handler.CheckImaError(ret, errorMsg, "ReadApplicationByBrowserName", obrotroApp))
                return false;

            AppConverter.SetMFApp(obrotroApp, mfApp);

            if (mfApp.ServerTable != null && mfApp.ServerTable.Servers != null)
            {
                obrotroApp.ServerNames = ServerModel.ResolveServerNames(mfApp.ServerTable.Servers, model.serverCache, model.Handler).ToArray();
                // Worker groups are resolved from the same server list, and only each group's
                // Data.Name is kept.
                obrotroApp.WorkerGroupNames = WorkerGroupModel.ResolveWorkerGroups(mfApp.ServerTable.Servers, model.workerCache, model.Handler).Select(w => w.Data.Name).ToArray();
            }

            return true;
        }

        /// <summary>
        /// Fills in the streaming details; a failed read returns false, and the caller then drops
        /// the report.
        /// </summary>
        static bool ReadStreamedApp(XAApplicationReport obrotroApp, string errorMsg, ErrorHandler handler)
        {
            RadeApplication radeApp;
            IMAResult ret = ImaInterop.RadeApp.ReadRadeOnlyApplicationByBrowserName(obrotroApp.BrowserName, false, out radeApp);
            if (!handler.CheckImaError(ret, errorMsg, "ReadRadeOnlyApplicationByBrowserName", obrotroApp))
            {
                return false;
            }

            AppConverter.SetRadeApp(obrotroApp, radeApp);
            return true;
        }
    }
}

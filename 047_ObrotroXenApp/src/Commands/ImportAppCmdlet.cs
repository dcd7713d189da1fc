/*
 * Imports application settings from an XML file. When neither BrowserName nor InputObject is
 * given, each application read from the file is created as new. Otherwise the named application is
 * looked up and updated from the file. ReadApps first tries the file as an AppCmoBaseState array;
 * only when updating an existing application does it fall back to an AppServerBinding array and
 * then a SimpleUser array. Each loader opens the file on its own and returns its exception instead
 * of throwing. Names returned by SetApp are read back through GetAppByName and written out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsData.Import, ObrotroNouns.LegacyApp, DefaultParameterSetName = "ByName",
        SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    public class ImportAppCmdlet : SetAppCmdletBase
    {
        [Parameter(ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true,
            Position = 1)]
        public string BrowserName
        {
            get
            {
                // InputName belongs to the base class; this getter exposes only its first element
                // and yields null while it is unset.
                return (InputName == null) ? null : InputName[0];
            }
            set
            {
                // A single name is wrapped in a one-element array, which is the shape the base
                // class stores.
                InputName = new[] { value };
            }
        }
        
        [Parameter(ParameterSetName = ObrotroParameterSets.Object, Mandatory = true)]
        [ValidateNotNull]
        public XAApplication InputObject
        {
            get
            {
                // Same pattern as BrowserName, over the base class's InputApp array.
                return (InputApp == null) ? null : InputApp[0];
            }
            set
            {
                InputApp = new[] { value };
            }
        }

        [Parameter(Mandatory = true, Position = 0)]
        public string FilePath { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }

        protected override void ProcessRecordInternal()
        {
            // BrowserName is optional in the default set, so a call with only FilePath reaches
            // ImportNewApps.
            if (InputObject != null || BrowserName != null)
            {
                ImportExistingApp();
            }
            else
            {
                ImportNewApps();
            }
        }

        private void ImportNewApps()
        {
            WriteVerbose(LocalizedStrings.ImportingNewApps);

            // appOnly true accepts only the full-settings format, so a file holding just a server
            // or user list produces an error here.
            AppTaskParams[] apps = ReadApps(true);
            if (apps != null)
            {
                IAppTasks appService = GetService<IAppTasks>();
                foreach (AppTaskParams newApp in apps)
                {
                    // ShouldProcess is asked once per application, so -WhatIf or -Confirm acts on
                    // each browser name separately.
                    if (ShouldProcess(newApp.AppTemplate.BrowserName))
                    {
                        newApp.Force = Force;
                        string[] result = SetApp(null, newApp, true, appService, this);
                        if (result != null)
                        {
                            // Re-reading by the returned names makes the output reflect the stored
                            // application rather than the template read from the file.
                            WriteObject(GetAppByName(result, appService, this), true);
                        }
                    }
                }
            }
        }

        private void ImportExistingApp()
        {
            IAppTasks appService = GetService<IAppTasks>();
            string browserName = GetBrowserName();
            WriteVerbose(LocalizedStrings.ProcessingAppName(browserName));

            // When no application matches the name, the method returns without importing anything
            // or writing an error.
            XAApplication app = GetAppByName(new[] { browserName }, appService, this).FirstOrDefault();
            if (app != null)
            {
                AppTaskParams[] appParamsList = ReadApps(false);
                if (appParamsList != null)
                {
                    // The existing application stays as the template, and each file entry is
                    // merged into it below.
                    AppTaskParams newAppParam = new AppTaskParams();
                    newAppParam.AppTemplate = app;
                    foreach (AppTaskParams appParam in appParamsList)
                    {
                        // Entries are applied in order, and the four lists are overwritten on each
                        // pass, so only the last entry's accounts, file types, servers and worker
                        // groups reach SetApp.
                        ApplyTemplateApp(app, appParam.AppTemplate, true, this);
                        newAppParam.Accounts = appParam.Accounts;
                        newAppParam.FileTypes = appParam.FileTypes;
                        newAppParam.ServerNames = appParam.ServerNames;
                        newAppParam.WorkerGroupNames = appParam.WorkerGroupNames;
                    }

                    newAppParam.Force = Force;
                    string[] result = SetApp(new[] { app.BrowserName }, newAppParam,
                        app.BrowserName == null, appService, this);

                    if (result != null)
                    {
                        WriteObject(GetAppByName(result, appService, this), true);
                    }
                }
            }
        }

        private string GetBrowserName()
        {
            if (InputObject != null)
            {
                return InputObject.BrowserName;
            }

            return (BrowserName == null) ? null : BrowserName;
        }
        
        /// <summary>
        /// Read import settings from a file.
        /// </summary>
        /// <param name="appOnly">
        /// Specifies if only the settings which are not dependent on the servers, AGs, and accounts
        /// are loaded into the list. 
        /// </param>
        private AppTaskParams[] ReadApps(bool appOnly)
        {
            Exception error = null;
            List<AppTaskParams> appList = new List<AppTaskParams>();
            
            // Full settings are always tried first; server and user lists are only attempted for
            // an existing application, and each attempt reopens the file.
            error = LoadAllSettings(appList);
            // If LoadAllSettings parses the file but adds nothing, error stays null, the fallbacks
            // are skipped, and the generic error below is reported.
            if (error != null && !appOnly)
            {
                // Try loading from a list of servers
                error = LoadServerList(appList);
                if (error != null)
                {
                    // Try loading from a list of users/groups
                    error = LoadUserList(appList);
                }
            }

            // Any loaded entry wins, even when an earlier format attempt left an exception behind.
            if (appList.Count > 0)
            {
                return appList.ToArray();
            }

            // This covers a file that parsed but yielded no entries, so the user still gets an
            // error message.
            if (error == null)
            {
                error = new InvalidOperationException(LocalizedStrings.ErrorReadingImportFile);
            }

            LocalTrace.TraceError(error.Message);
            // This is a non-terminating error; returning null makes both callers skip the import.
            WriteError(new ObrotroErrorRecord(error,
                LocalizedStrings.ErrorReadingImportFile,
                LocalizedStrings.OperationStep.ImportApp,
                FilePath));
            return null;
        }

        private Exception LoadUserList(List<AppTaskParams> appList)
        {
            Exception error = null;
            try
            {
                using (TextReader reader = new StreamReader(FilePath))
                using (XmlReader xmlReader = CreateXmlReader(reader))
                {
                    AppTaskParams param = new AppTaskParams();
                    // A new, empty XAApplication is used as the template so the entry is not left
                    // without an AppTemplate.
                    param.AppTemplate = new XAApplication();
                    XmlSerializer xml = new XmlSerializer(typeof(SimpleUser[]));
                    object users = xml.Deserialize(xmlReader);

                    if (users != null)
                    {
                        WriteDebug(LocalizedStrings.DebugReadingAppAccounts);
                        // Each SimpleUser is converted with ToXAAccount, and all accounts go into
                        // this single entry.
                        param.Accounts = ((SimpleUser[])users).Select(
                            user => user.ToXAAccount()).ToArray();
                        appList.Add(param);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }

            return error;
        }

        private Exception LoadServerList(List<AppTaskParams> appList)
        {
            Exception error = null;
            try
            {
                using (TextReader reader = new StreamReader(FilePath))
                using (XmlReader xmlReader = CreateXmlReader(reader))
                {
                    AppTaskParams param = new AppTaskParams();
                    param.AppTemplate = new XAApplication();
                    XmlSerializer xml = new XmlSerializer(typeof(AppServerBinding[]));
                    object apps = xml.Deserialize(xmlReader);

                    if (apps != null)
                    {
                        WriteDebug(LocalizedStrings.DebugReadingAppServers);
                        AppServerBinding[] servers = ((AppServerBinding[])apps);
                        List<string> workers = new List<string>();
                        List<string> serverNames = new List<string>();
                        foreach (AppServerBinding sb in servers)
                        {
                            // Bindings are split by uid. For example, three bindings with one
                            // worker-group uid give two ServerNames and one WorkerGroupNames
                            // entry.
                            if (AppCmoBaseState.IsWorkerGroupUid(sb.ServerUid))
                            {
                                workers.Add(sb.ServerName);
                            }
                            else
                            {
                                serverNames.Add(sb.ServerName);
                            }
                        }

                        param.ServerNames = serverNames.ToArray();
                        param.WorkerGroupNames = workers.ToArray();
                        appList.Add(param);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            return error;
        }

        private Exception LoadAllSettings(List<AppTaskParams> appList)
        {
            Exception error = null;
            try
            {
                using (TextReader reader = new StreamReader(FilePath))
                using (XmlReader xmlReader = CreateXmlReader(reader))
                {
                    XmlSerializer xml = new XmlSerializer(typeof(AppCmoBaseState[]));
                    object apps = xml.Deserialize(xmlReader);

                    if (apps != null)
                    {
                        WriteDebug(LocalizedStrings.DebugReadingAppSettings);
                        // Each deserialized state is converted with ToXAApplication, and one list
                        // entry is added per application in the file.
                        var appEnum = (from app in (AppCmoBaseState[])apps
                                       select app.ToXAApplication());
                        appList.AddRange(appEnum);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            return error;
        }

        private static XmlReader CreateXmlReader(TextReader reader)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are ignored and no XmlResolver is set, so the reader fetches no external
            // resources while parsing.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return XmlReader.Create(reader, settings);
        }
    }
}

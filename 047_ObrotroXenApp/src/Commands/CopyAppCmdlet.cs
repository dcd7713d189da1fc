/*
 * Copies each application one by one. It goes through the application reports that the inherited
 * EnumAppReports yields and ShouldProcess confirms. For each one it builds an AppTaskParams that
 * uses the report itself as the template and asks the IAppTasks service to duplicate it. When
 * FolderPath is given, it is written onto the report before the template is built, so the copy is
 * placed there. The names the service passes back are read again through GetAppByName and written,
 * unless errors were reported or SkipPassThru is set.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Copies applications, with their servers, worker groups, accounts, file types and icon, into a
    /// new application whose display name is made unique in its folder. The copies are written
    /// unless SkipPassThru is given.
    /// </summary>
    [Cmdlet(VerbsCommon.Copy, ObrotroNouns.Application, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    [Example("C:\\PS>{0} Notepad -FolderPath Applications/Tools", 1)]
    [RelatedLink(typeof(GetAppCmdlet))]
    [RelatedLink(typeof(NewAppCmdlet))]
    public class CopyAppCmdlet : GetAppCmdletBase
    {
        /// <summary>
        /// Both input parameter sets store into the inherited InputParams, which EnumAppReports
        /// reads. The Name alias lets piped objects that have a Name property bind here.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] BrowserName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }

        /// <summary>
        /// The folder of the copy; by default the folder of the application copied.
        /// </summary>
        [Parameter(Position = 1)]
        [ValidateNotNullOrEmpty]
        public string FolderPath { get; set; }

        /// <summary>
        /// Only controls whether the copies are read back and written. The copy itself is made
        /// either way.
        /// </summary>
        [Parameter]
        public SwitchParameter SkipPassThru { get; set; }

        /// <summary>
        /// Handed unchanged to the service as AppTaskParams.Force. It can also bind from a piped
        /// object's Force or SkipLogOnCheck property.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("SkipLogOnCheck")]
        public SwitchParameter Force { get; set; }

        protected override void ProcessRecordInternal()
        {
            IAppTasks conn = GetService<IAppTasks>();
            foreach (XAApplicationReport app in EnumAppReports())
            {
                // A declined or WhatIf application is skipped without any service call, and the
                // loop moves on to the next report.
                if (!ShouldProcess(app.BrowserName))
                {
                    continue;
                }
                WriteVerbose(LocalizedStrings.ProcessingAppName(app.BrowserName));
                // The report is changed in place, so the template handed to the service carries
                // the new folder. With FolderPath null, the report keeps its own folder.
                if (FolderPath != null)
                {
                    app.FolderPath = FolderPath;
                }

                // The name, server, worker group, account and file type lists all come from the
                // same report. The icon is wrapped only when the report has icon data; otherwise
                // IconStream stays null.
                AppTaskParams parameters = new AppTaskParams
                {
                    ParameterSetName = ParameterSetName,
                    Apps = new string[] { app.BrowserName },
                    AppTemplate = app,
                    ServerNames = app.ServerNames,
                    WorkerGroupNames = app.WorkerGroupNames,
                    Accounts = app.Accounts,
                    FileTypes = app.FileTypes,
                    IconStream = app.IconData == null ? null : new XAApplicationIcon(app.IconData),
                    Force = Force,
                };
                TaskResults results = conn.DuplicateApp(parameters);
                // When CheckImaError returns false, nothing is written for this application, but
                // the loop still goes on to the next report.
                if (CheckImaError(results.ErrorItems) && !SkipPassThru)
                {
                    // PassthruItems holds the names the service returns for the copies. They are
                    // looked up again so that full application objects are written, one by one.
                    WriteObject(GetAppByName(results.PassthruItems, conn, this), true);
                }
            }
        }
    }
}

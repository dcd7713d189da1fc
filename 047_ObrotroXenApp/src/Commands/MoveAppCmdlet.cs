/*
 * Moves the applications chosen by name pattern or piped in into the folder ToFolderPath, using
 * the folder service, after each one is confirmed. All confirmed applications go in a single
 * MoveApp request, and its errors are reported through CheckImaError. With PassThru, the
 * applications named in the service's reply are read again and written, so the output reflects
 * their new folder.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Moves published applications into another application folder.
    /// </summary>
    [Cmdlet(VerbsCommon.Move, ObrotroNouns.Application, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    [Example("C:\\PS>{0} Notepad Applications/Tools", 1)]
    [RelatedLink(typeof(GetAppCmdlet))]
    [RelatedLink(typeof(MoveFolderCmdlet))]
    public class MoveAppCmdlet : GetAppCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] BrowserName
        {
            // Names and piped objects are stored in the inherited InputParams rather than in
            // fields here, so the base's enumeration and confirmation read them from there.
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

        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string ToFolderPath { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            MoveFolderParams parameters = new MoveFolderParams { ParameterSetName = ParameterSetName, ToFolderPath = ToFolderPath };
            // ToArray runs the confirmation once, so each application is asked about exactly once
            // before the request is built.
            parameters.Items = EnumShouldProcessApps().ToArray();
            // Nothing is sent when nothing matched or every application was declined, which
            // includes WhatIf.
            if (parameters.Items.Length == 0)
            {
                return;
            }

            TaskResults results = GetService<IFolderTasks>().MoveApp(parameters);
            CheckImaError(results.ErrorItems);
            if (PassThru)
            {
                // The output is looked up again by the names the service returns instead of
                // reusing the input objects, which still hold the old folder.
                WriteObject(GetAppByName(results.PassthruItems, GetService<IAppTasks>(), this), true);
            }
        }
    }
}

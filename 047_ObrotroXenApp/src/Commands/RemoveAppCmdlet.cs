/*
 * Removes the applications chosen by name pattern or piped in, each once ShouldProcess confirms
 * its browser name. The confirmed browser names go in a single RemoveApp request. A removed
 * application can no longer be read, so the objects are collected before the removal. The PassThru
 * output comes from those objects, keeping only the ones the service reports as removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Removes published applications from the farm. With PassThru it writes the applications that
    /// were removed, as they were read before the removal.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.Application, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    [Example("C:\\PS>{0} Notepad", 1)]
    [RelatedLink(typeof(GetAppCmdlet))]
    [RelatedLink(typeof(NewAppCmdlet))]
    public class RemoveAppCmdlet : GetAppCmdletBase
    {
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

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            // An application cannot be read once it is removed, so PassThru reads the full objects first.
            IEnumerable<XAApplication> apps = PassThru && ParameterSetName == ObrotroParameterSets.Name ? EnumApps(this, ParameterSetName) : EnumApps();
            // ToArray runs the confirmation once. The same array then feeds both the request and
            // the PassThru filter, so no user is asked twice.
            XAApplication[] confirmed = apps.Where(app => ShouldProcess(app.BrowserName)).ToArray();
            // Nothing is sent when no application is confirmed, for example under WhatIf.
            if (confirmed.Length == 0)
            {
                return;
            }

            AppTaskParams parameters = new AppTaskParams { ParameterSetName = ParameterSetName };
            // The service receives only browser names; the objects are kept locally for PassThru.
            parameters.Apps = confirmed.Select(app => app.BrowserName).ToArray();
            TaskResults results = GetService<IAppTasks>().RemoveApp(parameters);
            CheckImaError(results.ErrorItems);
            if (PassThru)
            {
                // An application whose removal failed drops out here. For example, with A and B
                // confirmed and PassthruItems holding only A, just A is written.
                WriteObject(confirmed.Where(app => results.PassthruItems.Contains(app.BrowserName)), true);
            }
        }
    }
}

/*
 * Looks up load-balancing bindings for published applications. The names or XAApplication objects
 * bound to the inherited InputParams are resolved through EnumApps, their browser names go to
 * IAppTasks.GetAppServerBinding, and the returned bindings are written one at a time. Nothing is
 * written when the service reports a flagged error item.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para>Retrieve application load balancing policy filters</para>
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "XAApplicationServerBinding", DefaultParameterSetName="ByName")]
    [Example("C:\\PS>{0} notepad", 1)]
    [RelatedLink(typeof(SetAppServerBindingCmdlet))]
    [RelatedLink(typeof(GetAppCmdlet))]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class GetAppServerBindingCmdlet : GetAppCmdletBase
    {
        [Parameter(
            Mandatory = true,
            Position = 0,
            ParameterSetName = "ByName",
            ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] BrowserName
        {
            // Stored in the inherited InputParams rather than in a field of this class, as is
            // InputObject below.
            get { return this.InputParams.Name; }
            set { this.InputParams.Name = value; }
        }
        [Parameter(
          Mandatory = true,
          ParameterSetName = "ByObject",
          ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            get { return this.InputParams.InputApp; }
            set { this.InputParams.InputApp = value; }
        }

        protected override void ProcessRecordInternal()
        {
            IAppTasks conn = this.GetService<IAppTasks>();
            GetAppParams input = new GetAppParams();
            // Only browser names are sent, so application objects from the ByObject set are
            // reduced to their names before the service lookup.
            input.Name = EnumApps().Select(app => app.BrowserName).ToArray();
            GetAppServerBindingResults results = conn.GetAppServerBinding(input);
            if (CheckImaError(results.ErrorItems))
            {
                // Passing true enumerates the array, so each binding reaches the pipeline as its
                // own object.
                WriteObject(results.Bindings, true);
            }
        }
    }
}

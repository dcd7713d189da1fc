/*
 * Gets the icons of published applications chosen by browser name (wildcards allowed) or by piped
 * application objects. Both parameters write into the base class's InputParams.
 * ProcessRecordInternal turns either input into a list of browser names through EnumApps, sends
 * those names in a new query to the application service and writes each icon that comes back.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the icons of published applications.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ApplicationIconStream, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAApplicationIcon))]
    [Example("C:\\PS>{0} Notepad", 1)]
    [RelatedLink(typeof(GetAppCmdlet))]
    [RelatedLink(typeof(GetIconStreamCmdlet))]
    public class GetAppIconCmdlet : GetAppCmdletBase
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

        protected override void ProcessRecordInternal()
        {
            // A separate query is built so that only the resolved names reach GetAppIcon, tagged
            // as a name lookup whatever set was bound.
            GetAppParams parameters = new GetAppParams { ParameterSetName = ObrotroParameterSets.Name };
            parameters.Name = EnumApps().Select(app => app.BrowserName).ToArray();
            // When a wildcard matches nothing the list is empty, and the cmdlet writes nothing and
            // makes no service call.
            if (parameters.Name.Length == 0)
            {
                return;
            }
            GetAppIconResults results = GetService<IAppTasks>().GetAppIcon(parameters);
            CheckImaError(results.ErrorItems);
            // Passing true writes each icon as its own pipeline object instead of writing the
            // array as one object.
            WriteObject(results.Icons, true);
        }
    }
}

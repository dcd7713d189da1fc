/*
 * Renames a single application by putting NewDisplayName and NewBrowserNameHint into the inherited
 * template. The inherited ProcessRecordInternal then resolves and confirms the application through
 * PreprocessApp and sends the template to SetApp. With PassThru, it reads the application back by
 * the names the service returns.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Renames an application: its display name and its browser name, which the farm takes from
    /// the hint given. The change is written as Set-XAApplication writes one.
    /// </summary>
    [Cmdlet(VerbsCommon.Rename, ObrotroNouns.Application, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    [Example("C:\\PS>{0} Notepad -NewDisplayName Editor -NewBrowserNameHint Editor", 1)]
    [RelatedLink(typeof(SetAppCmdlet))]
    [RelatedLink(typeof(GetAppCmdlet))]
    public class RenameAppCmdlet : SetAppCmdletBase
    {
        [Alias("Name")]
        [ValidateNotNullOrEmpty]
        [Parameter(ParameterSetName = ObrotroParameterSets.Name, Position = 0, ValueFromPipelineByPropertyName = true, Mandatory = true)]
        public string BrowserName
        {
            // The single name is held as a one-element array in the base's InputName; before any
            // value is set, the getter returns null.
            get { return InputName == null ? null : InputName[0]; }
            set { InputName = new string[] { value }; }
        }

        [ValidateNotNull]
        [Parameter(ParameterSetName = ObrotroParameterSets.Object, Mandatory = true)]
        public XAApplication InputObject
        {
            // A piped object becomes a one-element InputApp, which PreprocessApp takes as given in
            // the object set instead of looking it up by name.
            get { return InputApp == null ? null : InputApp[0]; }
            set { InputApp = new XAApplication[] { value }; }
        }

        [ValidateNotNullOrEmpty]
        [Parameter]
        public string NewDisplayName
        {
            // The new names are set on InputParam.AppTemplate, the template that SetApp sends
            // together with the confirmed names.
            get { return InputParam.AppTemplate.DisplayName; }
            set { InputParam.AppTemplate.DisplayName = value; }
        }

        [ValidateNotNullOrEmpty]
        [Parameter]
        public string NewBrowserNameHint
        {
            // This is only a hint: the farm picks the actual browser name. PassThru rereads the
            // application by the names SetApp returns, so its output shows the name the farm
            // actually chose.
            get { return InputParam.AppTemplate.BrowserName; }
            set { InputParam.AppTemplate.BrowserName = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            // PassThru is forwarded to InputPassThru, which ProcessRecordInternal in
            // SetAppCmdletBase checks after a successful SetApp.
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }
}

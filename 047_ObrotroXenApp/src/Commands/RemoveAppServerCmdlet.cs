/*
 * Declares the remove form of the inherited application server command: the applications, by name
 * or as objects, the server names to take off their server lists, and PassThru. Each value is
 * stored in the base's InputParams or InputPassThru instead of a field here. IsAddCmdlet returning
 * false is what selects removal in the shared base.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Removes servers from the server list of applications. With PassThru it writes the changed
    /// applications, read again from the farm.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.ApplicationServer, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    [Example("C:\\PS>{0} Notepad XA-SRV02", 1)]
    [RelatedLink(typeof(AddAppServerCmdlet))]
    public class RemoveAppServerCmdlet : SetAppServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("Name")]
        public string[] BrowserName
        {
            // Both parameter sets write to the shared InputParams, which the base reads when it
            // resolves the applications.
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }

        /// <summary>
        /// Because of ValueFromPipelineByPropertyName and the aliases, a piped object with a
        /// ServerNames, ServerName or Servers property can supply this list.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        [Alias("ServerName", "Servers")]
        [ValidateNotNull]
        public string[] ServerNames
        {
            get { return InputParams.Server; }
            set { InputParams.Server = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            // PassThru is forwarded to the base's InputPassThru; the base decides whether the
            // changed applications are written.
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }

        protected override bool IsAddCmdlet
        {
            // Returning false is the only behaviour this class sets; everything else comes from
            // the base.
            get { return false; }
        }
    }
}

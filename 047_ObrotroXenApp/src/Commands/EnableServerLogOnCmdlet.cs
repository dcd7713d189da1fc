/*
 * Fills the inherited InputParams from one of three parameter sets: names, server objects, or the
 * local server alone. When the base class calls LoadTemplate, it sets only the log-on mode on the
 * inherited TemplateServer. Applying that template to the chosen servers is left to
 * SetServerCmdletBase.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Lets servers take log-ons again: their log-on mode becomes AllowLogOns. LocalhostOnly
    /// changes the local server only.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Enable, ObrotroNouns.ServerLogOn, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAServer))]
    [Example("C:\\PS>{0} Server1", 1)]
    [RelatedLink(typeof(DisableServerLogOnCmdlet))]
    [RelatedLink(typeof(GetServerCmdlet))]
    public class EnableServerLogOnCmdlet : SetServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] ServerName { get => InputParams.Name; set => InputParams.Name = value; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAServer[] InputObject { get => InputParams.InputServer; set => InputParams.InputServer = value; }

        /// <summary>
        /// Setting the switch writes the same value to InputParams.LocalhostOnly and to the base
        /// class's ForceLocal in one chained assignment. The getter reads only InputParams.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Instance)]
        public SwitchParameter LocalhostOnly
        {
            get { return InputParams.LocalhostOnly; }
            set { InputParams.LocalhostOnly = ForceLocal = value; }
        }

        /// <summary>
        /// Mapped onto the base class's InputPassThru.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get => InputPassThru; set => InputPassThru = value; }

        /// <summary>
        /// Only LogOnMode is assigned here; every other TemplateServer field is left as the base
        /// class has it.
        /// </summary>
        protected override void LoadTemplate()
        {
            TemplateServer.LogOnMode = LogOnMode.AllowLogOns;
        }
    }
}

/*
 * Sets the inherited Policy template's Enabled flag to false in the constructor. Otherwise it only
 * maps its three parameters onto the base class members InputName, InputPolicy and InputPassThru.
 * Looking up and applying the template is left to the inherited SetPolicyCmdletBase.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Disables load-balancing policies. With PassThru it writes the changed policies.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Disable, ObrotroNouns.Policy, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAPolicy))]
    [Example("C:\\PS>{0} Policy1", 1)]
    [RelatedLink(typeof(EnablePolicyCmdlet))]
    [RelatedLink(typeof(SetPolicyCmdlet))]
    public class DisablePolicyCmdlet : SetPolicyCmdletBase
    {
        /// <summary>
        /// Runs before any parameter binding, so the template already carries Enabled = false when
        /// the base class uses it.
        /// </summary>
        public DisablePolicyCmdlet()
        {
            Policy.Enabled = false;
        }

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] PolicyName
        {
            // Stored in the base class's InputName; the name and object parameter sets fill
            // different base members.
            get { return InputName; }
            set { InputName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return InputPolicy; }
            set { InputPolicy = value; }
        }

        /// <summary>
        /// Mapped onto InputPassThru, which is the only output switch the base class is given.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
    }
}

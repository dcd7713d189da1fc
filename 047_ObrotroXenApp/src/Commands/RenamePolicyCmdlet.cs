/*
 * Renames one policy. The current policy is given through PolicyName or InputObject, each stored
 * as a one-element array in base-class fields. NewName is written into the Policy object's
 * PolicyName. The rename itself is carried out by SetPolicyCmdletBase.
 */
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.Rename, ObrotroNouns.Policy, DefaultParameterSetName = "ByName",
        SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAPolicy))]
    public class RenamePolicyCmdlet : SetPolicyCmdletBase
    {
        [Parameter(ParameterSetName = ObrotroParameterSets.Name, Mandatory = true, Position = 0,
            ValueFromPipelineByPropertyName = true), Alias("Name"), ValidateNotNullOrEmpty]
        public string PolicyName
        {
            get
            {
                return (InputName == null) ? null : InputName[0];
            }
            set
            {
                // A single name is stored as a one-element array in the base class's InputName.
                InputName = new[] { value };
            }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.Object, Mandatory = true), ValidateNotNull]
        public new XAPolicy InputObject
        {
            get
            {
                return (InputPolicy == null) ? null : InputPolicy[0];
            }
            set
            {
                InputPolicy = new[] { value };
            }
        }
        
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true),
            ValidateNotNullOrEmpty]
        public string NewName
        {
            // The new name rides in Policy.PolicyName, the same field NewPolicyCmdlet uses for the
            // name of a policy it creates.
            get { return Policy.PolicyName; }
            set { Policy.PolicyName = value; }
        }

        [Parameter]
        public new SwitchParameter PassThru
        {
            get
            {
                return InputPassThru;
            }
            set
            {
                // The switch is cast to bool and kept in the base class's InputPassThru.
                InputPassThru = (bool)value;
            }
        }
    }
}

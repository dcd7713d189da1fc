/*
 * Removes policies given by name or by policy object. The policies are enumerated through the base
 * class and filtered by ShouldProcess. Their ids, or their names when there is no id, are then
 * sent together in one RemovePolicy call. With PassThru, the confirmed policies that the service
 * lists back are written out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.Policy, DefaultParameterSetName = "ByName",
        SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAPolicy))]
    public class RemovePolicyCmdlet : GetPolicyCmdletBase
    {
        [Parameter(ParameterSetName = ObrotroParameterSets.Name, Mandatory = true, Position = 0,
            ValueFromPipelineByPropertyName = true),
            Alias("Name")]
        public string[] PolicyName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.Object, Mandatory = true), ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get;
            set;
        }

        IEnumerable<XAPolicy> EnumShouldDeletePolicies()
        {
            // Which EnumPolicies overload is used depends on PassThru.
            IEnumerable<XAPolicy> pols = PassThru ?
                EnumPolicies(this, ParameterSetName) : EnumPolicies();

            foreach (XAPolicy pol in pols)
            {
                // The name is shown in the confirmation prompt, and the id is used only when the
                // name is null.
                if (ShouldProcess(pol.PolicyName ?? pol.PolicyId))
                {
                    yield return pol;
                }
            }
        }
        
        protected override void ProcessRecordInternal()
        {
            IPolicyTasks policyService = GetService<IPolicyTasks>();

            // ToArray runs every confirmation before any removal, and declining them all ends the
            // command without a service call.
            XAPolicy[] shouldProcessPolicies = EnumShouldDeletePolicies().ToArray();
            if (shouldProcessPolicies.Length == 0)
            {
                return;
            }

            PolicyTaskParams serviceInput = new PolicyTaskParams();
            serviceInput.ParameterSetName = ParameterSetName;
            // Id is preferred over name. For example, a policy with id "P1" and name "Web" is sent
            // as "P1".
            serviceInput.Names = (from pol in shouldProcessPolicies select pol.PolicyId ?? pol.PolicyName).ToArray();

            TaskResults results = policyService.RemovePolicy(serviceInput);
            CheckImaError(results.ErrorItems);
            if (PassThru)
            {
                foreach (XAPolicy pol in shouldProcessPolicies)
                {
                    // A policy is echoed if the passthru list holds either its name or its id.
                    if (results.PassthruItems.Contains(pol.PolicyName)||
                        results.PassthruItems.Contains(pol.PolicyId))
                    {
                        WriteObject(pol);
                    }
                }
            }
        }
    }
}

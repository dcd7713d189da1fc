using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class EnableXALoadBalancingPolicyByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicy>
    {
        #region ParameterProperties

        private string[] _PolicyName;
        private bool _PolicyName_set;
        private bool? _PassThru;
        private bool _PassThru_set;
        #endregion

        #region ConstructorOverloads

        public EnableXALoadBalancingPolicyByName(string[] PolicyName) 
        {
            this.PolicyName = PolicyName;
        }
        #endregion

        public string[] PolicyName
        {
            get { return _PolicyName; }
            set { _PolicyName_set = true; _PolicyName = value; }
        }
        public bool? PassThru
        {
            get { return _PassThru; }
            set { _PassThru_set = true; _PassThru = value; }
        }

        public override System.Management.Automation.Runspaces.Command Command 
        {
            get 
            {
                Command command = new Command("Enable-XALoadBalancingPolicy");

                if (_PolicyName_set) command.Parameters.Add("PolicyName", PolicyName);
                if (_PassThru_set) command.Parameters.Add("PassThru", PassThru);
                AddCommonParameters(command); 
                return command;
            }
        }

     
        public IEnumerable<XAPolicy> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach (PSObject result in results)
                {
                    XAPolicy convertedResult = PSObjectHelper.ConvertTo<XAPolicy>(result);
                    if(convertedResult!=null)
                        yield return convertedResult;
                }
            }
        }

    }
    
}

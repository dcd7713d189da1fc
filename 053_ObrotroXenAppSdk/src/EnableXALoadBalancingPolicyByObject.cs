using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class EnableXALoadBalancingPolicyByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicy>
    {
        #region ParameterProperties

        private XAPolicy[] _InputObject;
        private bool _InputObject_set;
        private bool? _PassThru;
        private bool _PassThru_set;
        #endregion

        #region ConstructorOverloads

        public EnableXALoadBalancingPolicyByObject(XAPolicy[] InputObject) 
        {
            this.InputObject = InputObject;
        }
        #endregion

        public XAPolicy[] InputObject
        {
            get { return _InputObject; }
            set { _InputObject_set = true; _InputObject = value; }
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

                if (_InputObject_set) command.Parameters.Add("InputObject", InputObject);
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

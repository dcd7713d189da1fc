using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXALoadBalancingPolicyByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicy>
    {
        #region ICommandGenerator Members
        
        private string[] _PolicyName;
        private bool _PolicyName_set;
        public string[] PolicyName
        {
            get { return _PolicyName; }
            
            set {_PolicyName_set = true; _PolicyName = value; }
        }
        
        /// <summary>
        /// Gets the command with parameters initialized.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get 
            {
                var command = new System.Management.Automation.Runspaces.Command("Copy-XALoadBalancingPolicy");
                
                if (_PolicyName_set) {
                    command.Parameters.Add("PolicyName", PolicyName);
                }
                
                this.AddCommonParameters(command);
                return command; 
            }
        }
        
        public IEnumerable<XAPolicy> ParseResult(IEnumerable<PSObject> results)
        {
            if (null != results)
            {
                foreach (var result in results)
                {
                    var converted = PSObjectHelper.ConvertTo<XAPolicy>(result);
                    if (null != converted)
                    {
                        yield return converted;
                    }
                }
            }
        }
        
        public CopyXALoadBalancingPolicyByName(string[] PolicyName)
        {
            this.PolicyName = PolicyName;
        }
        
        #endregion
    }
}

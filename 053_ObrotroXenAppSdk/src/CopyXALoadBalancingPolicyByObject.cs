using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class CopyXALoadBalancingPolicyByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicy>
    {
        #region ICommandGenerator Members
        
        private XAPolicy[] _InputObject;
        private bool _InputObject_set;
        public XAPolicy[] InputObject
        {
            get { return _InputObject; }
            
            set {_InputObject_set = true; _InputObject = value; }
        }
        
        /// <summary>
        /// Gets the command with parameters initialized.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get 
            {
                var command = new System.Management.Automation.Runspaces.Command("Copy-XALoadBalancingPolicy");
                
                if (_InputObject_set) {
                    command.Parameters.Add("InputObject", InputObject);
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
        
        public CopyXALoadBalancingPolicyByObject(XAPolicy[] InputObject)
        {
            this.InputObject = InputObject;
        }
        
        #endregion
    }
}

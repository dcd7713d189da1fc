using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.XenApp.Sdk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAClientModuleByObject: CommandGeneratorBase, ICommandGenerator<XAClientModule>
    {
        // BeginNotInterestingMembers
        private XASession[] _InputObject;
        private bool _InputObject_set;
        public GetXAClientModuleByObject(XASession[] InputObject)
        {
            this.InputObject = InputObject;
        }
        public XASession[] InputObject
        {
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
            get
            {
                return _InputObject;
            }
        }
        
        // EndNotInterestingMembers
        
        /// <summary>
        /// The command that this wrapper represents.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get {
                var command = new System.Management.Automation.Runspaces.Command("Get-XAClientModule");
                
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Convert the PSObjects passed back from the command to the appropriate types.
        /// </summary>
        /// <param name="results">The results returned from the command's execution</param>
        /// <returns>converted objects.</returns>
        public IEnumerable<XAClientModule> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {
                    var item =  result.ConvertTo<XAClientModule>();
                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAMemoryOptimizationByName: CommandGeneratorBase, ICommandGenerator<XAMemoryOptimizationInfo>
    {
        // BeginNotInterestingMembers
        private string[] _ServerName;
        private bool _ServerName_set;
        public GetXAMemoryOptimizationByName(string[] ServerName)
        {
            this.ServerName = ServerName;
        }
        public string[] ServerName
        {
            set
            {
                _ServerName_set = true;
                _ServerName = value;
            }
            get
            {
                return _ServerName;
            }
        }
        
        // EndNotInterestingMembers
        
        /// <summary>
        /// The command that this wrapper represents.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get {
                var command = new System.Management.Automation.Runspaces.Command("Get-XAMemoryOptimization");
                
                if (_ServerName_set)
                {
                    command.Parameters.Add("ServerName", ServerName);
                }
                
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Convert the PSObjects passed back from the command to the appropriate types.
        /// </summary>
        /// <param name="results">The results returned from the command's execution</param>
        /// <returns>converted objects.</returns>
        public IEnumerable<XAMemoryOptimizationInfo> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {
                    var item =  result.ConvertTo<XAMemoryOptimizationInfo>();
                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadBalancingPolicyByName: CommandGeneratorBase, ICommandGenerator<XAPolicy>
    {
        private string[] _PolicyName;
        private bool _PolicyName_set;
        public string[] PolicyName
        {
            set
            {
                _PolicyName_set = true;
                _PolicyName = value;
            }
            get
            {
                return _PolicyName;
            }
        }
        
        /// <summary>
        /// The command that this wrapper represents.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get {
                var command = new System.Management.Automation.Runspaces.Command("Get-XALoadBalancingPolicy");
                
                if (_PolicyName_set)
                {
                    command.Parameters.Add("PolicyName", PolicyName);
                }
                
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Convert the PSObjects passed back from the command to the appropriate types.
        /// </summary>
        /// <param name="results">The results returned from the command's execution</param>
        /// <returns>converted objects.</returns>
        public IEnumerable<XAPolicy> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {
                    var item =  result.ConvertTo<XAPolicy>();
                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadBalancingPolicyByObject: CommandGeneratorBase, ICommandGenerator<XAPolicy>
    {
        // BeginNotInterestingMembers
        private XAPolicy[] _InputObject;
        private bool _InputObject_set;
        public GetXALoadBalancingPolicyByObject(XAPolicy[] InputObject)
        {
            this.InputObject = InputObject;
        }
        public XAPolicy[] InputObject
        {
            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
            get
            {
                return _InputObject;
            }
        }
        
        // EndNotInterestingMembers
        
        /// <summary>
        /// The command that this wrapper represents.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get {
                var command = new System.Management.Automation.Runspaces.Command("Get-XALoadBalancingPolicy");
                
                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }
                
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Convert the PSObjects passed back from the command to the appropriate types.
        /// </summary>
        /// <param name="results">The results returned from the command's execution</param>
        /// <returns>converted objects.</returns>
        public IEnumerable<XAPolicy> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {
                    var item =  result.ConvertTo<XAPolicy>();
                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXALoadBalancingPolicyConfigurationByName: CommandGeneratorBase, ICommandGenerator<XAPolicyConfiguration>
    {
        private string[] _PolicyName;
        private bool _PolicyName_set;
        public string[] PolicyName
        {
            set
            {
                _PolicyName_set = true;
                _PolicyName = value;
            }
            get
            {
                return _PolicyName;
            }
        }
        
        /// <summary>
        /// The command that this wrapper represents.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get {
                var command = new System.Management.Automation.Runspaces.Command("Get-XALoadBalancingPolicyConfiguration");
                
                if (_PolicyName_set)
                {
                    command.Parameters.Add("PolicyName", PolicyName);
                }
                
                AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Convert the PSObjects passed back from the command to the appropriate types.
        /// </summary>
        /// <param name="results">The results returned from the command's execution</param>
        /// <returns>converted objects.</returns>
        public IEnumerable<XAPolicyConfiguration> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var result in results)
                {
                    var item =  result.ConvertTo<XAPolicyConfiguration>();
                    if (item != null)
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}

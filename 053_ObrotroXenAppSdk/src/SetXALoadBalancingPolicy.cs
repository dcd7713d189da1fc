using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    #region SetXALoadBalancingPolicyByName

    /// <summary>
    /// Implements the Obrotro.XenApp.Sdk#SetXALoadBalancingPolicyByName cmdlet.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXALoadBalancingPolicyByName
    	: ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAPolicy>
    {
        /// <summary>
        /// Creates an instance of the SetXALoadBalancingPolicyByName class.
        /// </summary>
        public SetXALoadBalancingPolicyByName(
        string[] PolicyName)
        {
            this.PolicyName = PolicyName;
        }

        private string[] _PolicyName;
        private bool _PolicyName_set;
        /// <summary>
        /// Sets the name of the policy to modify.
        /// </summary>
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

        private string _Description;
        private bool _Description_set;
        /// <summary>
        /// Sets the description of this policy. Specify an empty string to remove an existing description.
        /// </summary>
        public string Description
        {
            set
            {
                _Description_set = true;
                _Description = value;
            }
            get
            {
                return _Description;
            }
        }

        private Nullable<bool> _Enabled;
        private bool _Enabled_set;
        /// <summary>
        /// Sets whether this policy should be enabled or disabled.
        /// </summary>
        public Nullable<bool> Enabled
        {
            set
            {
                _Enabled_set = true;
                _Enabled = value;
            }
            get
            {
                return _Enabled;
            }
        }

        private Nullable<int> _Priority;
        private bool _Priority_set;
        /// <summary>
        /// Sets the priority of this policy.
        /// </summary>
        public Nullable<int> Priority
        {
            set
            {
                _Priority_set = true;
                _Priority = value;
            }
            get
            {
                return _Priority;
            }
        }

        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        /// <summary>
        /// Returns the resulting policy after the operation, instead of just changing it.
        /// </summary>
        public Nullable<bool> PassThru
        {
            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
            get
            {
                return _PassThru;
            }
        }

        /// <summary>
        /// Returns the runspace Command that'll execute the cmdlet.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Set-XALoadBalancingPolicy");

                if (_PolicyName_set)
                {
                    command.Parameters.Add("PolicyName", PolicyName);
                }

                if (_Description_set)
                {
                    command.Parameters.Add("Description", Description);
                }

                if (_Enabled_set)
                {
                    command.Parameters.Add("Enabled", Enabled);
                }

                if (_Priority_set)
                {
                    command.Parameters.Add("Priority", Priority);
                }

                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }


                AddCommonParameters ( command );

                return command;
            }
        }

        /// <summary>
        /// Converts the results of the Obrotro.XenApp.Sdk#SetXALoadBalancingPolicyByName command to policy objects.
        /// </summary>
        /// <param name="results">The results to parse</param>
        /// <returns>An IEnumerable<Obrotro.XenApp.Commands.XAPolicy> that contains the results.</returns>
        public IEnumerable<Obrotro.XenApp.Commands.XAPolicy> ParseResult(IEnumerable<PSObject> results)
        {
            Obrotro.XenApp.Commands.XAPolicy rv;
            if (results != null)
                foreach(PSObject result in results)
                {
                    if ((rv = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAPolicy>(result)) != null)
                        yield return rv;
                }
        }
        
    }

    #endregion
    #region SetXALoadBalancingPolicyByObject

    /// <summary>
    /// Implements the Obrotro.XenApp.Sdk#SetXALoadBalancingPolicyByObject cmdlet.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXALoadBalancingPolicyByObject
    	: ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAPolicy>
    {
        /// <summary>
        /// Creates an instance of the SetXALoadBalancingPolicyByObject class.
        /// </summary>
        public SetXALoadBalancingPolicyByObject(
        Obrotro.XenApp.Commands.XAPolicy[] InputObject)
        {
            this.InputObject = InputObject;
        }

        private Obrotro.XenApp.Commands.XAPolicy[] _InputObject;
        private bool _InputObject_set;
        /// <summary>
        /// Sets the policies to modify.
        /// </summary>
        public Obrotro.XenApp.Commands.XAPolicy[] InputObject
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

        private string _Description;
        private bool _Description_set;
        /// <summary>
        /// Sets the description of this policy. Specify an empty string to remove an existing description.
        /// </summary>
        public string Description
        {
            set
            {
                _Description_set = true;
                _Description = value;
            }
            get
            {
                return _Description;
            }
        }

        private Nullable<bool> _Enabled;
        private bool _Enabled_set;
        /// <summary>
        /// Sets whether this policy should be enabled or disabled.
        /// </summary>
        public Nullable<bool> Enabled
        {
            set
            {
                _Enabled_set = true;
                _Enabled = value;
            }
            get
            {
                return _Enabled;
            }
        }

        private Nullable<int> _Priority;
        private bool _Priority_set;
        /// <summary>
        /// Sets the priority of this policy.
        /// </summary>
        public Nullable<int> Priority
        {
            set
            {
                _Priority_set = true;
                _Priority = value;
            }
            get
            {
                return _Priority;
            }
        }

        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        /// <summary>
        /// Returns the resulting policy after the operation, instead of just changing it.
        /// </summary>
        public Nullable<bool> PassThru
        {
            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
            get
            {
                return _PassThru;
            }
        }

        /// <summary>
        /// Returns the runspace Command that'll execute the cmdlet.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Set-XALoadBalancingPolicy");

                if (_InputObject_set)
                {
                    command.Parameters.Add("InputObject", InputObject);
                }

                if (_Description_set)
                {
                    command.Parameters.Add("Description", Description);
                }

                if (_Enabled_set)
                {
                    command.Parameters.Add("Enabled", Enabled);
                }

                if (_Priority_set)
                {
                    command.Parameters.Add("Priority", Priority);
                }

                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", PassThru);
                }


                AddCommonParameters ( command );

                return command;
            }
        }

        /// <summary>
        /// Converts the results of the Obrotro.XenApp.Sdk#SetXALoadBalancingPolicyByObject command to policy objects.
        /// </summary>
        /// <param name="results">The results to parse</param>
        /// <returns>An IEnumerable<Obrotro.XenApp.Commands.XAPolicy> that contains the results.</returns>
        public IEnumerable<Obrotro.XenApp.Commands.XAPolicy> ParseResult(IEnumerable<PSObject> results)
        {
            Obrotro.XenApp.Commands.XAPolicy rv;
            if (results != null)
                foreach(PSObject result in results)
                {
                    if ((rv = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAPolicy>(result)) != null)
                        yield return rv;
                }
        }
        
    }

    #endregion
}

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
    #region SetXALoadBalancingPolicyConfigurationByName

    /// <summary>
    /// Implements the Obrotro.XenApp.Sdk#SetXALoadBalancingPolicyConfigurationByName cmdlet.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXALoadBalancingPolicyConfigurationByName
    	: ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAPolicyConfiguration>
    {
        /// <summary>
        /// Creates an instance of the SetXALoadBalancingPolicyConfigurationByName class.
        /// </summary>
        public SetXALoadBalancingPolicyConfigurationByName(
        string[] PolicyName)
        {
            this.PolicyName = PolicyName;
        }

        private string[] _PolicyName;
        private bool _PolicyName_set;
        /// <summary>
        /// Sets the policy name to filter result.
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

        private Nullable<PolicyConfigurationState> _WorkerGroupPreferenceAndFailoverState;
        private bool _WorkerGroupPreferenceAndFailoverState_set;
        /// <summary>
        /// Sets whether the Worker Group Preference and Failover policy setting is applied.
        /// </summary>
        public Nullable<PolicyConfigurationState> WorkerGroupPreferenceAndFailoverState
        {
            set
            {
                _WorkerGroupPreferenceAndFailoverState_set = true;
                _WorkerGroupPreferenceAndFailoverState = value;
            }
            get
            {
                return _WorkerGroupPreferenceAndFailoverState;
            }
        }

        private string[] _WorkerGroupPreferences;
        private bool _WorkerGroupPreferences_set;
        /// <summary>
        /// Sets the preferred worker groups of this policy.
        /// </summary>
        public string[] WorkerGroupPreferences
        {
            set
            {
                _WorkerGroupPreferences_set = true;
                _WorkerGroupPreferences = value;
            }
            get
            {
                return _WorkerGroupPreferences;
            }
        }

        private Nullable<PolicyConfigurationState> _StreamingDeliveryProtocolState;
        private bool _StreamingDeliveryProtocolState_set;
        /// <summary>
        /// Sets whether the Streaming Delivery Protocol policy setting is applied.
        /// </summary>
        public Nullable<PolicyConfigurationState> StreamingDeliveryProtocolState
        {
            set
            {
                _StreamingDeliveryProtocolState_set = true;
                _StreamingDeliveryProtocolState = value;
            }
            get
            {
                return _StreamingDeliveryProtocolState;
            }
        }

        private Nullable<StreamingDeliveryOption> _StreamingDeliveryOption;
        private bool _StreamingDeliveryOption_set;
        /// <summary>
        /// Sets whether to enable or disable Streaming Delivery Protocol.
        /// </summary>
        public Nullable<StreamingDeliveryOption> StreamingDeliveryOption
        {
            set
            {
                _StreamingDeliveryOption_set = true;
                _StreamingDeliveryOption = value;
            }
            get
            {
                return _StreamingDeliveryOption;
            }
        }

        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        /// <summary>
        /// Returns the resulting policy object.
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
                Command command = new Command("Set-XALoadBalancingPolicyConfiguration");

                if (_PolicyName_set)
                {
                    command.Parameters.Add("PolicyName", PolicyName);
                }

                if (_WorkerGroupPreferenceAndFailoverState_set)
                {
                    command.Parameters.Add("WorkerGroupPreferenceAndFailoverState", WorkerGroupPreferenceAndFailoverState == null ? null : WorkerGroupPreferenceAndFailoverState.ToString());
                }

                if (_WorkerGroupPreferences_set)
                {
                    command.Parameters.Add("WorkerGroupPreferences", WorkerGroupPreferences);
                }

                if (_StreamingDeliveryProtocolState_set)
                {
                    command.Parameters.Add("StreamingDeliveryProtocolState", StreamingDeliveryProtocolState == null ? null : StreamingDeliveryProtocolState.ToString());
                }

                if (_StreamingDeliveryOption_set)
                {
                    command.Parameters.Add("StreamingDeliveryOption", StreamingDeliveryOption == null ? null : StreamingDeliveryOption.ToString());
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
        /// Converts the results of the Obrotro.XenApp.Sdk#SetXALoadBalancingPolicyConfigurationByName command to policy configuration objects.
        /// </summary>
        /// <param name="results">The results to parse</param>
        /// <returns>An IEnumerable<Obrotro.XenApp.Commands.XAPolicyConfiguration> that contains the results.</returns>
        public IEnumerable<Obrotro.XenApp.Commands.XAPolicyConfiguration> ParseResult(IEnumerable<PSObject> results)
        {
            Obrotro.XenApp.Commands.XAPolicyConfiguration rv;
            if (results != null)
                foreach(PSObject result in results)
                {
                    if ((rv = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAPolicyConfiguration>(result)) != null)
                        yield return rv;
                }
        }
        
    }

    #endregion
}

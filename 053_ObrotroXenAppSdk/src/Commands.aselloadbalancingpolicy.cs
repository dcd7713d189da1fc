namespace Obrotro.XenApp.Sdk {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Obrotro.Management.Automation;
	using System.Management.Automation;
	using System.Management.Automation.Runspaces;
	using System.CodeDom.Compiler;
	using Obrotro.XenApp.Commands;
	
	#region 
	[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class SetXALoadBalancingPolicyConfigurationByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicyConfiguration> {
		
		public SetXALoadBalancingPolicyConfigurationByObject(XAPolicy[] InputObject) {
			
			this.InputObject = InputObject;
			
		}
		
		private XAPolicy[] _InputObject;
		
		private Boolean _InputObject_set = false;
		
		public XAPolicy[] InputObject {
			
			set {
				_InputObject_set = true;
				_InputObject = value;
			}
			
			get {
				return _InputObject;
			}
			
		}
		
		private PolicyConfigurationState? _WorkerGroupPreferenceAndFailoverState;
		
		private Boolean _WorkerGroupPreferenceAndFailoverState_set = false;
		
		public PolicyConfigurationState? WorkerGroupPreferenceAndFailoverState {
			
			set {
				_WorkerGroupPreferenceAndFailoverState_set = true;
				_WorkerGroupPreferenceAndFailoverState = value;
			}
			
			get {
				return _WorkerGroupPreferenceAndFailoverState;
			}
			
		}
		
		private String[] _WorkerGroupPreferences;
		
		private Boolean _WorkerGroupPreferences_set = false;
		
		public String[] WorkerGroupPreferences {
			
			set {
				_WorkerGroupPreferences_set = true;
				_WorkerGroupPreferences = value;
			}
			
			get {
				return _WorkerGroupPreferences;
			}
			
		}
		
		private PolicyConfigurationState? _StreamingDeliveryProtocolState;
		
		private Boolean _StreamingDeliveryProtocolState_set = false;
		
		public PolicyConfigurationState? StreamingDeliveryProtocolState {
			
			set {
				_StreamingDeliveryProtocolState_set = true;
				_StreamingDeliveryProtocolState = value;
			}
			
			get {
				return _StreamingDeliveryProtocolState;
			}
			
		}
		
		private StreamingDeliveryOption? _StreamingDeliveryOption;
		
		private Boolean _StreamingDeliveryOption_set = false;
		
		public StreamingDeliveryOption? StreamingDeliveryOption {
			
			set {
				_StreamingDeliveryOption_set = true;
				_StreamingDeliveryOption = value;
			}
			
			get {
				return _StreamingDeliveryOption;
			}
			
		}
		
		private Boolean? _PassThru;
		
		private Boolean _PassThru_set = false;
		
		public Boolean? PassThru {
			
			set {
				_PassThru_set = true;
				_PassThru = value;
			}
			
			get {
				return _PassThru;
			}
			
		}
		
		public override Command Command {
			
			get {
				Command command = new Command(@"Set-XALoadBalancingPolicyConfiguration");
				if (_InputObject_set) {
					command.Parameters.Add(@"InputObject", this.InputObject);
				}
				if (_WorkerGroupPreferenceAndFailoverState_set) {
					command.Parameters.Add(@"WorkerGroupPreferenceAndFailoverState", this.WorkerGroupPreferenceAndFailoverState == null ? null : this.WorkerGroupPreferenceAndFailoverState.ToString());
				}
				if (_WorkerGroupPreferences_set) {
					command.Parameters.Add(@"WorkerGroupPreferences", this.WorkerGroupPreferences);
				}
				if (_StreamingDeliveryProtocolState_set) {
					command.Parameters.Add(@"StreamingDeliveryProtocolState", this.StreamingDeliveryProtocolState == null ? null : this.StreamingDeliveryProtocolState.ToString());
				}
				if (_StreamingDeliveryOption_set) {
					command.Parameters.Add(@"StreamingDeliveryOption", this.StreamingDeliveryOption == null ? null : this.StreamingDeliveryOption.ToString());
				}
				if (_PassThru_set) {
					command.Parameters.Add(@"PassThru", this.PassThru);
				}
				AddCommonParameters(command);
				return command;
			}
			
		}
		
		public IEnumerable<XAPolicyConfiguration> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results) {
			if (results != null) {
				foreach(System.Management.Automation.PSObject result in results) {
					var convertedResult = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<XAPolicyConfiguration>(result);
					if (convertedResult != null) {
						yield return convertedResult;
					}
				}
			}
		}
		
	}
	
	[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
	public class SetXALoadBalancingPolicyFilterByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicyFilter> {
		
		public SetXALoadBalancingPolicyFilterByName(String[] PolicyName) {
			
			this.PolicyName = PolicyName;
			
		}
		
		private String[] _PolicyName;
		
		private Boolean _PolicyName_set = false;
		
		public String[] PolicyName {
			
			set {
				_PolicyName_set = true;
				_PolicyName = value;
			}
			
			get {
				return _PolicyName;
			}
			
		}
		
		private Boolean? _AccessControlEnabled;
		
		private Boolean _AccessControlEnabled_set = false;
		
		public Boolean? AccessControlEnabled {
			
			set {
				_AccessControlEnabled_set = true;
				_AccessControlEnabled = value;
			}
			
			get {
				return _AccessControlEnabled;
			}
			
		}
		
		private Boolean? _AllowConnectionsThroughAccessGateway;
		
		private Boolean _AllowConnectionsThroughAccessGateway_set = false;
		
		public Boolean? AllowConnectionsThroughAccessGateway {
			
			set {
				_AllowConnectionsThroughAccessGateway_set = true;
				_AllowConnectionsThroughAccessGateway = value;
			}
			
			get {
				return _AllowConnectionsThroughAccessGateway;
			}
			
		}
		
		private Boolean? _AllowOtherConnections;
		
		private Boolean _AllowOtherConnections_set = false;
		
		public Boolean? AllowOtherConnections {
			
			set {
				_AllowOtherConnections_set = true;
				_AllowOtherConnections = value;
			}
			
			get {
				return _AllowOtherConnections;
			}
			
		}
		
		private String[] _AccessSessionConditions;
		
		private Boolean _AccessSessionConditions_set = false;
		
		public String[] AccessSessionConditions {
			
			set {
				_AccessSessionConditions_set = true;
				_AccessSessionConditions = value;
			}
			
			get {
				return _AccessSessionConditions;
			}
			
		}
		
		private Boolean? _ClientIPAddressEnabled;
		
		private Boolean _ClientIPAddressEnabled_set = false;
		
		public Boolean? ClientIPAddressEnabled {
			
			set {
				_ClientIPAddressEnabled_set = true;
				_ClientIPAddressEnabled = value;
			}
			
			get {
				return _ClientIPAddressEnabled;
			}
			
		}
		
		private Boolean? _ApplyToAllClientIPAddresses;
		
		private Boolean _ApplyToAllClientIPAddresses_set = false;
		
		public Boolean? ApplyToAllClientIPAddresses {
			
			set {
				_ApplyToAllClientIPAddresses_set = true;
				_ApplyToAllClientIPAddresses = value;
			}
			
			get {
				return _ApplyToAllClientIPAddresses;
			}
			
		}
		
		private String[] _AllowedIPAddresses;
		
		private Boolean _AllowedIPAddresses_set = false;
		
		public String[] AllowedIPAddresses {
			
			set {
				_AllowedIPAddresses_set = true;
				_AllowedIPAddresses = value;
			}
			
			get {
				return _AllowedIPAddresses;
			}
			
		}
		
		private String[] _DeniedIPAddresses;
		
		private Boolean _DeniedIPAddresses_set = false;
		
		public String[] DeniedIPAddresses {
			
			set {
				_DeniedIPAddresses_set = true;
				_DeniedIPAddresses = value;
			}
			
			get {
				return _DeniedIPAddresses;
			}
			
		}
		
		private Boolean? _ClientNameEnabled;
		
		private Boolean _ClientNameEnabled_set = false;
		
		public Boolean? ClientNameEnabled {
			
			set {
				_ClientNameEnabled_set = true;
				_ClientNameEnabled = value;
			}
			
			get {
				return _ClientNameEnabled;
			}
			
		}
		
		private Boolean? _ApplyToAllClientNames;
		
		private Boolean _ApplyToAllClientNames_set = false;
		
		public Boolean? ApplyToAllClientNames {
			
			set {
				_ApplyToAllClientNames_set = true;
				_ApplyToAllClientNames = value;
			}
			
			get {
				return _ApplyToAllClientNames;
			}
			
		}
		
		private String[] _AllowedClientNames;
		
		private Boolean _AllowedClientNames_set = false;
		
		public String[] AllowedClientNames {
			
			set {
				_AllowedClientNames_set = true;
				_AllowedClientNames = value;
			}
			
			get {
				return _AllowedClientNames;
			}
			
		}
		
		private String[] _DeniedClientNames;
		
		private Boolean _DeniedClientNames_set = false;
		
		public String[] DeniedClientNames {
			
			set {
				_DeniedClientNames_set = true;
				_DeniedClientNames = value;
			}
			
			get {
				return _DeniedClientNames;
			}
			
		}
		
		private Boolean? _AccountEnabled;
		
		private Boolean _AccountEnabled_set = false;
		
		public Boolean? AccountEnabled {
			
			set {
				_AccountEnabled_set = true;
				_AccountEnabled = value;
			}
			
			get {
				return _AccountEnabled;
			}
			
		}
		
		private Boolean? _ApplyToAllExplicitAccounts;
		
		private Boolean _ApplyToAllExplicitAccounts_set = false;
		
		public Boolean? ApplyToAllExplicitAccounts {
			
			set {
				_ApplyToAllExplicitAccounts_set = true;
				_ApplyToAllExplicitAccounts = value;
			}
			
			get {
				return _ApplyToAllExplicitAccounts;
			}
			
		}
		
		private Boolean? _ApplyToAnonymousAccounts;
		
		private Boolean _ApplyToAnonymousAccounts_set = false;
		
		public Boolean? ApplyToAnonymousAccounts {
			
			set {
				_ApplyToAnonymousAccounts_set = true;
				_ApplyToAnonymousAccounts = value;
			}
			
			get {
				return _ApplyToAnonymousAccounts;
			}
			
		}
		
		private String[] _AllowedAccounts;
		
		private Boolean _AllowedAccounts_set = false;
		
		public String[] AllowedAccounts {
			
			set {
				_AllowedAccounts_set = true;
				_AllowedAccounts = value;
			}
			
			get {
				return _AllowedAccounts;
			}
			
		}
		
		private String[] _DeniedAccounts;
		
		private Boolean _DeniedAccounts_set = false;
		
		public String[] DeniedAccounts {
			
			set {
				_DeniedAccounts_set = true;
				_DeniedAccounts = value;
			}
			
			get {
				return _DeniedAccounts;
			}
			
		}
		
		private Boolean? _PassThru;
		
		private Boolean _PassThru_set = false;
		
		public Boolean? PassThru {
			
			set {
				_PassThru_set = true;
				_PassThru = value;
			}
			
			get {
				return _PassThru;
			}
			
		}
		
		public override Command Command {
			
			get {
				Command command = new Command(@"Set-XALoadBalancingPolicyFilter");
				if (_PolicyName_set) {
					command.Parameters.Add(@"PolicyName", this.PolicyName);
				}
				if (_AccessControlEnabled_set) {
					command.Parameters.Add(@"AccessControlEnabled", this.AccessControlEnabled);
				}
				if (_AllowConnectionsThroughAccessGateway_set) {
					command.Parameters.Add(@"AllowConnectionsThroughAccessGateway", this.AllowConnectionsThroughAccessGateway);
				}
				if (_AllowOtherConnections_set) {
					command.Parameters.Add(@"AllowOtherConnections", this.AllowOtherConnections);
				}
				if (_AccessSessionConditions_set) {
					command.Parameters.Add(@"AccessSessionConditions", this.AccessSessionConditions);
				}
				if (_ClientIPAddressEnabled_set) {
					command.Parameters.Add(@"ClientIPAddressEnabled", this.ClientIPAddressEnabled);
				}
				if (_ApplyToAllClientIPAddresses_set) {
					command.Parameters.Add(@"ApplyToAllClientIPAddresses", this.ApplyToAllClientIPAddresses);
				}
				if (_AllowedIPAddresses_set) {
					command.Parameters.Add(@"AllowedIPAddresses", this.AllowedIPAddresses);
				}
				if (_DeniedIPAddresses_set) {
					command.Parameters.Add(@"DeniedIPAddresses", this.DeniedIPAddresses);
				}
				if (_ClientNameEnabled_set) {
					command.Parameters.Add(@"ClientNameEnabled", this.ClientNameEnabled);
				}
				if (_ApplyToAllClientNames_set) {
					command.Parameters.Add(@"ApplyToAllClientNames", this.ApplyToAllClientNames);
				}
				if (_AllowedClientNames_set) {
					command.Parameters.Add(@"AllowedClientNames", this.AllowedClientNames);
				}
				if (_DeniedClientNames_set) {
					command.Parameters.Add(@"DeniedClientNames", this.DeniedClientNames);
				}
				if (_AccountEnabled_set) {
					command.Parameters.Add(@"AccountEnabled", this.AccountEnabled);
				}
				if (_ApplyToAllExplicitAccounts_set) {
					command.Parameters.Add(@"ApplyToAllExplicitAccounts", this.ApplyToAllExplicitAccounts);
				}
				if (_ApplyToAnonymousAccounts_set) {
					command.Parameters.Add(@"ApplyToAnonymousAccounts", this.ApplyToAnonymousAccounts);
				}
				if (_AllowedAccounts_set) {
					command.Parameters.Add(@"AllowedAccounts", this.AllowedAccounts);
				}
				if (_DeniedAccounts_set) {
					command.Parameters.Add(@"DeniedAccounts", this.DeniedAccounts);
				}
				if (_PassThru_set) {
					command.Parameters.Add(@"PassThru", this.PassThru);
				}
				AddCommonParameters(command);
				return command;
			}
			
		}
		
		public IEnumerable<XAPolicyFilter> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results) {
			if (results != null) {
				foreach(System.Management.Automation.PSObject result in results) {
					var convertedResult = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<XAPolicyFilter>(result);
					if (convertedResult != null) {
						yield return convertedResult;
					}
				}
			}
		}
		
	}
	#endregion

}

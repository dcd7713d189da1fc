using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.CodeDom.Compiler;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    #region high priority
    #region class SetXALoadBalancingPolicyFilterByObject
    /// <summary>
    /// <para type="synopsis">
    /// Sets the filters for a load balancing policy.
    /// </para>
    /// <para type="description">
    /// The Set-XALoadBalancingPolicyFilter cmdlet sets the enabled, allow/deny connections, and filter settings for a load balancing policy. To set the load balancing policy setting, or to configure user sessions assigned to a load balancing policy, use the Set-XALoadBalancingPolicySetting cmdlet.
    /// </para>
    /// <para type="description">
    /// The PassThru parameter of the cmdlet displays the results of the command. The Force parameter overrides a confirmation setting to allow the command to set the properties of a load balancing policy filter.
    /// </para>
    /// <example>
    /// <para>Example 1</para>
    /// <para>The following command sets the AllowConnectionsThroughAccessGateway property to True for the AccessPolicy load balancing policy filter.</para>
    /// <para></para>
    /// <para>PS C:\&gt; Set-XALoadBalancingPolicyFilter -PolicyName AccessPolicy -AllowConnectionsThroughAccessGateway $true</para>
    /// <para></para>
    /// <para></para>
    /// </example>
    /// <example>
    /// <para>Example 2</para>
    /// <para>The following command sets the ApplyToAllClientNames property to True for the DomainRestrictionPolicy load balancing policy filter and displays the results of the command.</para>
    /// <para></para>
    /// <para>PS C:\&gt; Set-XALoadBalancingPolicyFilter -PolicyName DomainRestrictionPolicy -ApplyToAllClientNames $true -PassThru</para>
    /// <para></para>
    /// <para></para>
    /// </example>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXALoadBalancingPolicyFilterByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAPolicyFilter>
    {
        /// <summary>
        /// Overloaded constructor with every non-optional parameter.
        /// </summary>
        public SetXALoadBalancingPolicyFilterByObject(global::Obrotro.XenApp.Commands.XAPolicy[] InputObject) { this.InputObject = InputObject; }

        #region InputObject

        /// <para type="description">
        /// Specifies a load balancing policy object.
        /// </para>
        /// <para type="description">
        /// Required?                    true
        /// </para>
        /// <para type="description">
        /// Position?                    1
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       true (ByValue, ByPropertyName)
        /// </para>          
        public global::Obrotro.XenApp.Commands.XAPolicy[] InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }
        private global::Obrotro.XenApp.Commands.XAPolicy[] _InputObject;
        private bool _InputObject_set;

        #endregion

        #region AccessControlEnabled

        /// <para type="description">
        /// If the value is $true, the load balancing policy feature is enabled.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> AccessControlEnabled { get { return _AccessControlEnabled; } set { _AccessControlEnabled_set = true; _AccessControlEnabled = value; } }
        private System.Nullable<bool> _AccessControlEnabled;
        private bool _AccessControlEnabled_set;

        #endregion

        #region AllowConnectionsThroughAccessGateway

        /// <para type="description">
        /// If the value is $true, load balanced users are permitted to use an Access Gateway appliance to connect to the data collector and to receive load-balanced applications.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> AllowConnectionsThroughAccessGateway { get { return _AllowConnectionsThroughAccessGateway; } set { _AllowConnectionsThroughAccessGateway_set = true; _AllowConnectionsThroughAccessGateway = value; } }
        private System.Nullable<bool> _AllowConnectionsThroughAccessGateway;
        private bool _AllowConnectionsThroughAccessGateway_set;

        #endregion

        #region AllowOtherConnections

        /// <para type="description">
        /// If the value is $true, load balanced users are permitted to use connections that are not through an Access Gateway appliance.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> AllowOtherConnections { get { return _AllowOtherConnections; } set { _AllowOtherConnections_set = true; _AllowOtherConnections = value; } }
        private System.Nullable<bool> _AllowOtherConnections;
        private bool _AllowOtherConnections_set;

        #endregion

        #region AccessSessionConditions

        /// <para type="description">
        /// Identifies one or more Access Gateway session configurations. The value is set to $true for each session configuration that is in this array. All other session configurations that are not  listed in this array are set to $false.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] AccessSessionConditions { get { return _AccessSessionConditions; } set { _AccessSessionConditions_set = true; _AccessSessionConditions = value; } }
        private string[] _AccessSessionConditions;
        private bool _AccessSessionConditions_set;

        #endregion

        #region ClientIPAddressEnabled

        /// <para type="description">
        /// If the value is $true, load balanced users are restricted by client IP addresses. In this configuration, the policy must also apply to all client IP addresses or enable either the allow or deny list of client IP addresses.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> ClientIPAddressEnabled { get { return _ClientIPAddressEnabled; } set { _ClientIPAddressEnabled_set = true; _ClientIPAddressEnabled = value; } }
        private System.Nullable<bool> _ClientIPAddressEnabled;
        private bool _ClientIPAddressEnabled_set;

        #endregion

        #region ApplyToAllClientIPAddresses

        /// <para type="description">
        /// If the value is $true, the load balancing policy allow or deny list of client IP addresses is not used to restrict users by their client IP address.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> ApplyToAllClientIPAddresses { get { return _ApplyToAllClientIPAddresses; } set { _ApplyToAllClientIPAddresses_set = true; _ApplyToAllClientIPAddresses = value; } }
        private System.Nullable<bool> _ApplyToAllClientIPAddresses;
        private bool _ApplyToAllClientIPAddresses_set;

        #endregion

        #region AllowedIPAddresses

        /// <para type="description">
        /// Specifies allowed client IP addresses.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] AllowedIPAddresses { get { return _AllowedIPAddresses; } set { _AllowedIPAddresses_set = true; _AllowedIPAddresses = value; } }
        private string[] _AllowedIPAddresses;
        private bool _AllowedIPAddresses_set;

        #endregion

        #region DeniedIPAddresses

        /// <para type="description">
        /// Specifies denied client IP addresses.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] DeniedIPAddresses { get { return _DeniedIPAddresses; } set { _DeniedIPAddresses_set = true; _DeniedIPAddresses = value; } }
        private string[] _DeniedIPAddresses;
        private bool _DeniedIPAddresses_set;

        #endregion

        #region ClientNameEnabled

        /// <para type="description">
        /// If the value is $true, load balanced users are restricted by client names. In this configuration, the policy must also apply to all client names or enable either the allow or deny list of client names.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> ClientNameEnabled { get { return _ClientNameEnabled; } set { _ClientNameEnabled_set = true; _ClientNameEnabled = value; } }
        private System.Nullable<bool> _ClientNameEnabled;
        private bool _ClientNameEnabled_set;

        #endregion

        #region ApplyToAllClientNames

        /// <para type="description">
        /// If the value is $true, the load balancing policy allow or deny list of client names is not used to restrict load balanced users by their client names.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> ApplyToAllClientNames { get { return _ApplyToAllClientNames; } set { _ApplyToAllClientNames_set = true; _ApplyToAllClientNames = value; } }
        private System.Nullable<bool> _ApplyToAllClientNames;
        private bool _ApplyToAllClientNames_set;

        #endregion

        #region AllowedClientNames

        /// <para type="description">
        /// Identifies one or more client names to which the policy can apply.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] AllowedClientNames { get { return _AllowedClientNames; } set { _AllowedClientNames_set = true; _AllowedClientNames = value; } }
        private string[] _AllowedClientNames;
        private bool _AllowedClientNames_set;

        #endregion

        #region DeniedClientNames

        /// <para type="description">
        /// Identifies one or more client names to which the policy is not applied.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] DeniedClientNames { get { return _DeniedClientNames; } set { _DeniedClientNames_set = true; _DeniedClientNames = value; } }
        private string[] _DeniedClientNames;
        private bool _DeniedClientNames_set;

        #endregion

        #region AccountEnabled

        /// <para type="description">
        /// If the value is $true, load balanced users are restricted by accounts. In this configuration, the policy must apply to at least one account or anonymous accounts.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> AccountEnabled { get { return _AccountEnabled; } set { _AccountEnabled_set = true; _AccountEnabled = value; } }
        private System.Nullable<bool> _AccountEnabled;
        private bool _AccountEnabled_set;

        #endregion

        #region ApplyToAllExplicitAccounts

        /// <para type="description">
        /// If the value is $true, the policy is applied to all explicit (not anonymous) users.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> ApplyToAllExplicitAccounts { get { return _ApplyToAllExplicitAccounts; } set { _ApplyToAllExplicitAccounts_set = true; _ApplyToAllExplicitAccounts = value; } }
        private System.Nullable<bool> _ApplyToAllExplicitAccounts;
        private bool _ApplyToAllExplicitAccounts_set;

        #endregion

        #region ApplyToAnonymousAccounts

        /// <para type="description">
        /// If the value is $true, the policy is applied to anonymous users.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> ApplyToAnonymousAccounts { get { return _ApplyToAnonymousAccounts; } set { _ApplyToAnonymousAccounts_set = true; _ApplyToAnonymousAccounts = value; } }
        private System.Nullable<bool> _ApplyToAnonymousAccounts;
        private bool _ApplyToAnonymousAccounts_set;

        #endregion

        #region AllowedAccounts

        /// <para type="description">
        /// Identifies one or more user accounts.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] AllowedAccounts { get { return _AllowedAccounts; } set { _AllowedAccounts_set = true; _AllowedAccounts = value; } }
        private string[] _AllowedAccounts;
        private bool _AllowedAccounts_set;

        #endregion

        #region DeniedAccounts

        /// <para type="description">
        /// Identifies one or more user accounts to which the policy does not apply.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] DeniedAccounts { get { return _DeniedAccounts; } set { _DeniedAccounts_set = true; _DeniedAccounts = value; } }
        private string[] _DeniedAccounts;
        private bool _DeniedAccounts_set;

        #endregion

        #region PassThru

        /// <para type="description">
        /// Causes the cmdlet to return an object with the modified data added to the PassThruData object property.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        private System.Nullable<bool> _PassThru;
        private bool _PassThru_set;

        #endregion


        public override Command Command
        {
            get
            {
                Command command = new Command("Set-XALoadBalancingPolicyFilter");
                if (_InputObject_set) { command.Parameters.Add("InputObject", InputObject); }
                if (_AccessControlEnabled_set) { command.Parameters.Add("AccessControlEnabled", AccessControlEnabled); }
                if (_AllowConnectionsThroughAccessGateway_set) { command.Parameters.Add("AllowConnectionsThroughAccessGateway", AllowConnectionsThroughAccessGateway); }
                if (_AllowOtherConnections_set) { command.Parameters.Add("AllowOtherConnections", AllowOtherConnections); }
                if (_AccessSessionConditions_set) { command.Parameters.Add("AccessSessionConditions", AccessSessionConditions); }
                if (_ClientIPAddressEnabled_set) { command.Parameters.Add("ClientIPAddressEnabled", ClientIPAddressEnabled); }
                if (_ApplyToAllClientIPAddresses_set) { command.Parameters.Add("ApplyToAllClientIPAddresses", ApplyToAllClientIPAddresses); }
                if (_AllowedIPAddresses_set) { command.Parameters.Add("AllowedIPAddresses", AllowedIPAddresses); }
                if (_DeniedIPAddresses_set) { command.Parameters.Add("DeniedIPAddresses", DeniedIPAddresses); }
                if (_ClientNameEnabled_set) { command.Parameters.Add("ClientNameEnabled", ClientNameEnabled); }
                if (_ApplyToAllClientNames_set) { command.Parameters.Add("ApplyToAllClientNames", ApplyToAllClientNames); }
                if (_AllowedClientNames_set) { command.Parameters.Add("AllowedClientNames", AllowedClientNames); }
                if (_DeniedClientNames_set) { command.Parameters.Add("DeniedClientNames", DeniedClientNames); }
                if (_AccountEnabled_set) { command.Parameters.Add("AccountEnabled", AccountEnabled); }
                if (_ApplyToAllExplicitAccounts_set) { command.Parameters.Add("ApplyToAllExplicitAccounts", ApplyToAllExplicitAccounts); }
                if (_ApplyToAnonymousAccounts_set) { command.Parameters.Add("ApplyToAnonymousAccounts", ApplyToAnonymousAccounts); }
                if (_AllowedAccounts_set) { command.Parameters.Add("AllowedAccounts", AllowedAccounts); }
                if (_DeniedAccounts_set) { command.Parameters.Add("DeniedAccounts", DeniedAccounts); }
                if (_PassThru_set) { command.Parameters.Add("PassThru", PassThru); }
                AddCommonParameters(command);
                return command;
            }
        }
        public IEnumerable<XAPolicyFilter> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    var obj = PSObjectHelper.ConvertTo<XAPolicyFilter>(result);
                    if (obj != null) yield return obj;
                }
            }
        }
    }
    #endregion class SetXALoadBalancingPolicyFilterByObject
    #region class SetXAWorkerGroupByName
    /// <summary>
    /// <para type="synopsis">
    /// Sets the property values of an existing worker group.
    /// </para>
    /// <para type="description">
    /// The Set-XAWorkerGroup cmdlet modifies the property values of one or more worker groups.
    /// </para>
    /// <para type="description">
    /// You can identify the worker group you want to modify by specifying its worker group name. Alternatively, you can pipe a worker group object, for example, the output of a Get-XAWorkerGroup command, to this cmdlet.
    /// </para>
    /// <para type="description">
    /// The PassThru parameter of the command displays the results of the command. The Force parameter of the command overrides a confirmation setting to enable a script to set the properties of worker groups.
    /// </para>
    /// <example>
    /// <para>Example 1</para>
    /// <para>The following command modifies the Development worker group, specifying HRApp and OfficeApp in place of its current server names HRApp, WordApp, and ExcelApp. The PassThru parameter causes the command to display the resulting worker group, as shown in the Server Names field.</para>
    /// <para></para>
    /// <para>PS C:\&gt; Set-XAWorkerGroup -WorkerGroupName Development -ServerNames HRApp, OfficeApp -PassThru</para>
    /// <para></para>
    /// <para></para>
    /// </example>
    /// <example>
    /// <para>Example 2</para>
    /// <para>The SET-XAWorkerGroup cmdlet modifies worker groups. The following command modifies all the worker groups, making the change described by the description. The PassThru parameter causes the command to display the resulting worker groups in a list.</para>
    /// <para></para>
    /// <para>PS C:\&gt; &quot;Group*&quot; | Set-XAWorkerGroup -Description &quot;Group Name&quot; -PassThru</para>
    /// <para></para>
    /// <para></para>
    /// </example>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAWorkerGroupByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        /// <summary>
        /// Overloaded constructor with every non-optional parameter.
        /// </summary>
        public SetXAWorkerGroupByName(string[] WorkerGroupName) { this.WorkerGroupName = WorkerGroupName; }

        #region WorkerGroupName

        /// <para type="description">
        /// Specifies one or more worker group name strings.  The cmdlet modifies only the specified worker groups.
        /// </para>
        /// <para type="description">
        /// query_help_required
        /// </para>
        /// <para type="description">
        /// Required?                    true
        /// </para>
        /// <para type="description">
        /// Position?                    1
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] WorkerGroupName { get { return _WorkerGroupName; } set { _WorkerGroupName_set = true; _WorkerGroupName = value; } }
        private string[] _WorkerGroupName;
        private bool _WorkerGroupName_set;

        #endregion

        #region Description

        /// <para type="description">
        /// Specifies a new description for the worker group. Specify a string that uniquely identifies the worker group.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string Description { get { return _Description; } set { _Description_set = true; _Description = value; } }
        private string _Description;
        private bool _Description_set;

        #endregion

        #region ServerNames

        /// <para type="description">
        /// Specifies the new server names. Specify one or more server name strings.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] ServerNames { get { return _ServerNames; } set { _ServerNames_set = true; _ServerNames = value; } }
        private string[] _ServerNames;
        private bool _ServerNames_set;

        #endregion

        #region ServerGroups

        /// <para type="description">
        /// Specifies the new server groups. Specify one or more server group strings.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] ServerGroups { get { return _ServerGroups; } set { _ServerGroups_set = true; _ServerGroups = value; } }
        private string[] _ServerGroups;
        private bool _ServerGroups_set;

        #endregion

        #region OUs

        /// <para type="description">
        /// Specifies new organizational units. Specify the distinguished names for the organizational units.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] OUs { get { return _OUs; } set { _OUs_set = true; _OUs = value; } }
        private string[] _OUs;
        private bool _OUs_set;

        #endregion

        #region Credential

        /// <para type="description">
        /// Specifies the credential to use to query Active Directory while the command is running.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Management.Automation.PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }
        private System.Management.Automation.PSCredential _Credential;
        private bool _Credential_set;

        #endregion

        #region PassThru

        /// <para type="description">
        /// Causes the cmdlet to return an object with the modified data added to the PassThruData object property.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        private System.Nullable<bool> _PassThru;
        private bool _PassThru_set;

        #endregion


        public override Command Command
        {
            get
            {
                Command command = new Command("Set-XAWorkerGroup");
                if (_WorkerGroupName_set) { command.Parameters.Add("WorkerGroupName", WorkerGroupName); }
                if (_Description_set) { command.Parameters.Add("Description", Description); }
                if (_ServerNames_set) { command.Parameters.Add("ServerNames", ServerNames); }
                if (_ServerGroups_set) { command.Parameters.Add("ServerGroups", ServerGroups); }
                if (_OUs_set) { command.Parameters.Add("OUs", OUs); }
                if (_Credential_set) { command.Parameters.Add("Credential", Credential); }
                if (_PassThru_set) { command.Parameters.Add("PassThru", PassThru); }
                AddCommonParameters(command);
                return command;
            }
        }
        public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    var obj = PSObjectHelper.ConvertTo<XAWorkerGroup>(result);
                    if (obj != null) yield return obj;
                }
            }
        }
    }
    #endregion class SetXAWorkerGroupByName
    #region class SetXAWorkerGroupByObject
    /// <summary>
    /// <para type="synopsis">
    /// Sets the property values of existing worker groups.
    /// </para>
    /// <para type="description">
    /// The Set-XAWorkerGroup cmdlet changes the Desktop Delivery Controller (DDC) computer accounts associated with two groups.
    /// </para>
    /// <para type="description">
    /// You can specify multiple worker groups by separating the group names with a comma.
    /// </para>
    /// <example>
    /// <para>Example 1</para>
    /// <para>The command adds two desktop controller computer accounts to the HRPublishing and ExcelTraining worker groups.</para>
    /// <para></para>
    /// <para>PS C:\&gt; Set-XAWorkerGroup -WorkerGroupName HRPublishing, ExcelTraining -ServerNames "testdomain\ddc2$", "testdomain\ddc3$"</para>
    /// <para></para>
    /// <para></para>
    /// </example>
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAWorkerGroupByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAWorkerGroup>
    {
        /// <summary>
        /// Overloaded constructor with every non-optional parameter.
        /// </summary>
        public SetXAWorkerGroupByObject(global::Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject) { this.InputObject = InputObject; }

        #region InputObject

        /// <para type="description">
        /// Specifies a worker group object.
        /// </para>
        /// <para type="description">
        /// Required?                    true
        /// </para>
        /// <para type="description">
        /// Position?                    1
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       true (ByValue, ByPropertyName)
        /// </para>          
        public global::Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject { get { return _InputObject; } set { _InputObject_set = true; _InputObject = value; } }
        private global::Obrotro.XenApp.Commands.XAWorkerGroup[] _InputObject;
        private bool _InputObject_set;

        #endregion

        #region Description

        /// <para type="description">
        /// Specifies a new description for the worker group. Specify a string that uniquely identifies the worker group.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string Description { get { return _Description; } set { _Description_set = true; _Description = value; } }
        private string _Description;
        private bool _Description_set;

        #endregion

        #region ServerNames

        /// <para type="description">
        /// Specifies the new server names. Specify one or more server name strings.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] ServerNames { get { return _ServerNames; } set { _ServerNames_set = true; _ServerNames = value; } }
        private string[] _ServerNames;
        private bool _ServerNames_set;

        #endregion

        #region ServerGroups

        /// <para type="description">
        /// Specifies the new server groups. Specify one or more server group strings.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] ServerGroups { get { return _ServerGroups; } set { _ServerGroups_set = true; _ServerGroups = value; } }
        private string[] _ServerGroups;
        private bool _ServerGroups_set;

        #endregion

        #region OUs

        /// <para type="description">
        /// Specifies new organizational units. Specify the distinguished names for the organizational units.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public string[] OUs { get { return _OUs; } set { _OUs_set = true; _OUs = value; } }
        private string[] _OUs;
        private bool _OUs_set;

        #endregion

        #region Credential

        /// <para type="description">
        /// Specifies the credential to use to query Active Directory while the command is running.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Management.Automation.PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }
        private System.Management.Automation.PSCredential _Credential;
        private bool _Credential_set;

        #endregion

        #region PassThru

        /// <para type="description">
        /// Causes the cmdlet to return an object with the modified data added to the PassThruData object property.
        /// </para>
        /// <para type="description">
        /// Required?                    false
        /// </para>
        /// <para type="description">
        /// Position?                    named
        /// </para>
        /// <para type="description">
        /// Default value                
        /// </para>
        /// <para type="description">
        /// Accept pipeline input?       false
        /// </para>          
        public System.Nullable<bool> PassThru { get { return _PassThru; } set { _PassThru_set = true; _PassThru = value; } }
        private System.Nullable<bool> _PassThru;
        private bool _PassThru_set;

        #endregion


        public override Command Command
        {
            get
            {
                Command command = new Command("Set-XAWorkerGroup");
                if (_InputObject_set) { command.Parameters.Add("InputObject", InputObject); }
                if (_Description_set) { command.Parameters.Add("Description", Description); }
                if (_ServerNames_set) { command.Parameters.Add("ServerNames", ServerNames); }
                if (_ServerGroups_set) { command.Parameters.Add("ServerGroups", ServerGroups); }
                if (_OUs_set) { command.Parameters.Add("OUs", OUs); }
                if (_Credential_set) { command.Parameters.Add("Credential", Credential); }
                if (_PassThru_set) { command.Parameters.Add("PassThru", PassThru); }
                AddCommonParameters(command);
                return command;
            }
        }
        public IEnumerable<XAWorkerGroup> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    var obj = PSObjectHelper.ConvertTo<XAWorkerGroup>(result);
                    if (obj != null) yield return obj;
                }
            }
        }
    }
    #endregion class SetXAWorkerGroupByObject
    #endregion high priority
}

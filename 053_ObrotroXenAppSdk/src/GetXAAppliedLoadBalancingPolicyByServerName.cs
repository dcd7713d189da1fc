using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAppliedLoadBalancingPolicyByServerName : CommandGeneratorBase, ICommandGenerator<XAPolicySearchItem>
    {
        #region ParameterProperties

        private string _ServerName;
        private bool _ServerName_set;
        private bool? _AllowConnectionsThroughAccessGateway;
        private bool _AllowConnectionsThroughAccessGateway_set;
        private bool? _AllowOtherConnections;
        private bool _AllowOtherConnections_set;
        private string[] _AccessSessionConditions;
        private bool _AccessSessionConditions_set;
        private string _ClientIPAddress;
        private bool _ClientIPAddress_set;
        private string _ClientName;
        private bool _ClientName_set;
        private string[] _Accounts;
        private bool _Accounts_set;
        #endregion

        #region ConstructorOverloads

        #endregion

        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName_set = true; _ServerName = value; }
        }
        public bool? AllowConnectionsThroughAccessGateway
        {
            get { return _AllowConnectionsThroughAccessGateway; }
            set { _AllowConnectionsThroughAccessGateway_set = true; _AllowConnectionsThroughAccessGateway = value; }
        }
        public bool? AllowOtherConnections
        {
            get { return _AllowOtherConnections; }
            set { _AllowOtherConnections_set = true; _AllowOtherConnections = value; }
        }
        public string[] AccessSessionConditions
        {
            get { return _AccessSessionConditions; }
            set { _AccessSessionConditions_set = true; _AccessSessionConditions = value; }
        }
        public string ClientIPAddress
        {
            get { return _ClientIPAddress; }
            set { _ClientIPAddress_set = true; _ClientIPAddress = value; }
        }
        public string ClientName
        {
            get { return _ClientName; }
            set { _ClientName_set = true; _ClientName = value; }
        }
        public string[] Accounts
        {
            get { return _Accounts; }
            set { _Accounts_set = true; _Accounts = value; }
        }

        public override System.Management.Automation.Runspaces.Command Command 
        {
            get 
            {
                Command command = new Command("Get-XAAppliedLoadBalancingPolicy");

                if (_ServerName_set) command.Parameters.Add("ServerName", ServerName);
                if (_AllowConnectionsThroughAccessGateway_set) command.Parameters.Add("AllowConnectionsThroughAccessGateway", AllowConnectionsThroughAccessGateway);
                if (_AllowOtherConnections_set) command.Parameters.Add("AllowOtherConnections", AllowOtherConnections);
                if (_AccessSessionConditions_set) command.Parameters.Add("AccessSessionConditions", AccessSessionConditions);
                if (_ClientIPAddress_set) command.Parameters.Add("ClientIPAddress", ClientIPAddress);
                if (_ClientName_set) command.Parameters.Add("ClientName", ClientName);
                if (_Accounts_set) command.Parameters.Add("Accounts", Accounts);
                AddCommonParameters(command); 
                return command;
            }
        }

     
        public IEnumerable<XAPolicySearchItem> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach (PSObject result in results)
                {
                    XAPolicySearchItem convertedResult = PSObjectHelper.ConvertTo<XAPolicySearchItem>(result);
                    if(convertedResult!=null)
                        yield return convertedResult;
                }
            }
        }

    }
    
}

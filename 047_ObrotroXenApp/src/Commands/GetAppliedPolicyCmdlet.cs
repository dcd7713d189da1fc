/*
 * Searches for the load-balancing policies that would apply to a connection described by server,
 * client, accounts and access conditions. Every parameter reads and writes a field of one
 * SearchPolicyParams, so binding fills the query directly. ProcessRecordInternal stamps the query
 * with the bound parameter set, runs SearchPolicy on the policy service and writes each match.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the load-balancing policies that apply to a connection: its server, client, accounts
    /// and access conditions.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.AppliedPolicy, DefaultParameterSetName = ObrotroParameterSets.ServerName)]
    [XAOutputType(typeof(XAPolicySearchItem))]
    [Example("C:\\PS>{0} -ServerName XA-SRV01 -ClientName CLIENT1", 1)]
    [RelatedLink(typeof(GetResultantPolicyCmdlet))]
    [RelatedLink(typeof(GetPolicyCmdlet))]
    public class GetAppliedPolicyCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// This single query object lives as long as the cmdlet and is never reset, so a value
        /// bound for one pipeline record stays in it for the next unless it is bound again.
        /// </summary>
        private SearchPolicyParams input = new SearchPolicyParams();

        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        /// <summary>
        /// Nullable, so a switch that was not given stays null and remains distinct from an
        /// explicit false; the same holds for AllowOtherConnections.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        public bool? AllowConnectionsThroughAccessGateway
        {
            get { return input.AllowConnectionsThroughAccessGateway; }
            set { input.AllowConnectionsThroughAccessGateway = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        public bool? AllowOtherConnections
        {
            get { return input.AllowOtherConnections; }
            set { input.AllowOtherConnections = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        [ValidateNotNullOrEmpty]
        public string[] AccessSessionConditions
        {
            get { return input.AccessSessionConditions; }
            set { input.AccessSessionConditions = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        [ValidateNotNullOrEmpty]
        public string ClientIPAddress
        {
            // The parameter is named ClientIPAddress, but it is stored in the query's ClientIP
            // field.
            get { return input.ClientIP; }
            set { input.ClientIP = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        [ValidateNotNullOrEmpty]
        public string ClientName
        {
            get { return input.ClientName; }
            set { input.ClientName = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        [ValidateNotNullOrEmpty]
        public string[] Accounts
        {
            // The query keeps account objects built by DataConverter. Reading the parameter
            // converts them back, so it returns DataConverter's strings, not the array that was
            // bound.
            get { return DataConverter.GetInputStringsFromXAAccounts(input.Accounts); }
            set { input.Accounts = DataConverter.GetXAAccountsFromInputStrings(value); }
        }

        protected override void ProcessRecordInternal()
        {
            // The bound set name is copied into the query before each search.
            input.ParameterSetName = ParameterSetName;
            SearchPolicyResults results = GetService<IPolicyTasks>().SearchPolicy(input);
            // Errors go to CheckImaError, and whatever policies came back are written one by one,
            // whatever its result.
            CheckImaError(results.ErrorItems);
            WriteObject(results.Policies, true);
        }
    }
}

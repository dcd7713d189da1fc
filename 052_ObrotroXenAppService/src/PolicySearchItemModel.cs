/*
 * Searches farm policies by user, server, client and access-condition criteria and collects the
 * matches as XAPolicySearchItem values for SearchPolicyResults. The public overload turns a
 * SearchPolicyParams into the raw arguments the IMA search takes, replacing each absent criterion
 * with an empty string or array. The private overload runs the search, checks its result and
 * converts the returned policies.
 */
#region Namespaces

using System;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;


#endregion

namespace Obrotro.XenApp.Service
{
    class PolicySearchItemModel : TraceModel<XAPolicySearchItem>
    {
        
        #region Constructors

        public PolicySearchItemModel(string msg) : base(msg)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the CmdLet results.
        /// </summary>
        public SearchPolicyResults SearchPolicyResults {
            get {
                return new SearchPolicyResults()
                {
                    Policies = Items, 
                    ErrorItems=Handler.Errors
                };
            }
        }

        #endregion
        
        #region Public Methods
        
        internal void SearchPolicies(SearchPolicyParams input)
        {
            // These are the defaults used when a criterion is not supplied: empty strings and
            // arrays, and no option flags set.
            string[] inputUserDns = new string[0];
            string inputServerName = "";
            string inputClientIP = "";
            string inputClientName = "";
            byte inputOption = 0;
            string[] inputSessionConditions = new string[0];
            if (input.Accounts != null)
            {
                inputUserDns = AccountConverter.ToAccountDNArray(input.Accounts, Handler);
                // A null result means the accounts could not be converted, so the search is
                // abandoned before any IMA call.
                if (inputUserDns == null)
                {
                    return;
                }
            }
            if (input.ServerName != null)
            {
                inputServerName = input.ServerName;
            }
            if (input.ClientIP != null)
            {
                inputClientIP = input.ClientIP;
            }
            if (input.ClientName != null)
            {
                inputClientName = input.ClientName;
            }
            // Each nullable connection flag is applied only when given, so leaving both unset
            // keeps inputOption at 0.
            if (input.AllowOtherConnections != null)
            {
                inputOption = MiscConverter.SetFlag(inputOption,(Boolean)input.AllowOtherConnections,
                    1u);
            }
            if (input.AllowConnectionsThroughAccessGateway != null)
            {
                inputOption = MiscConverter.SetFlag(inputOption, (Boolean)input.AllowConnectionsThroughAccessGateway, 
                    1u);
            }
            if (input.AccessSessionConditions != null)
            {
                inputSessionConditions = input.AccessSessionConditions;
            }
            SearchPolicies(inputUserDns, inputServerName, inputClientIP, inputClientName, 
                inputOption, inputSessionConditions);
        }

        #endregion 

        #region Non-Public Methods

		private void SearchPolicies(string[] userDns, string serverName, 
			string clientIP, string clientName, byte accessOption, string[] accessConditions)
		{
			ImaPolicy[] outPolicies;
            ImaPolicyBody outBody;
			// The body output is not used afterwards; only the returned policies are converted.
			IMAResult result = ImaInterop.Policy.SearchPolicies((false),
                userDns, serverName, clientIP, clientName, accessOption, accessConditions, 
                out outPolicies, out outBody);
            // This one specific result is treated as success rather than reported as an error, and
            // a null policy list afterwards simply adds no items.
            if (result == new IMAResult(true, 0, 14))
            {
                result = IMAResult.Success;
            }
			if (!Handler.CheckImaError(result,
                LocalizedStrings.ErrorSearchingPolicies, 
                "SearchPolicies", null))
			{
				return;
			}
			if (outPolicies != null)
			{
				foreach (ImaPolicy imaPol in outPolicies)
				{
				    Add(PolicyConverter.ToXAPolicySearchItem(imaPol));
				}
			}
		}
        
        #endregion
    }
}
